/// <summary>
/// One ingredient of a recipe: the item id and how many are needed. The JSON keys are id and count.
/// </summary>
[System.Serializable]
public class BIItemIngridient
{
    public int id;
    public int count;
}
