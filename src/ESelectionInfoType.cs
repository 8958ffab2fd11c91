/// <summary>
/// Serializable choice among selection box, recipe and short recipe display kinds.
/// </summary>
[System.Serializable]
public enum ESelectionInfoType {
    selectionBox,recipe,shortrecipe
}
