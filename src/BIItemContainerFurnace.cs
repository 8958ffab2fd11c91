using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контейнер для печки.
/// </summary>
public class BIItemContainerFurnace : BITemContainer 
{
} 
