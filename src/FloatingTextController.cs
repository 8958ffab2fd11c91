using UnityEngine;

/// <summary>
/// Spawns FloatingText popups on the player canvas. Initialize runs from CGameManager.Start and
/// needs an active CanvasPlayer and the prefab in Resources under "FloatingText".
/// </summary>
public static class FloatingTextController
{
    static GameObject canvas;
    static GameObject floatingTextPrefab;

    public static void Initialize()
    {
        canvas = GameObject.Find("CanvasPlayer");
        floatingTextPrefab = Resources.Load<GameObject>("FloatingText");
    }

    /// <summary>
    /// Shows the text over location shifted by shift, at that point's place on the screen.
    /// </summary>
    public static void CreateFloatingText(string text, Transform location, Vector3 shift, Color color)
    {
        FloatingText instance = Spawn(Camera.main.WorldToScreenPoint(location.position + shift));
        instance.SetText(text, color);
    }

    /// <summary>
    /// Shows the text at a screen point, in FloatingText's default colour.
    /// </summary>
    public static void CreateFloatingText(string text, Vector2 screenPoint)
    {
        FloatingText instance = Spawn(screenPoint);
        instance.SetText(text);
    }

    static FloatingText Spawn(Vector2 screenPoint)
    {
        // The canvas is screen-space, so a position on it is a point in screen pixels.
        GameObject instance = Object.Instantiate(floatingTextPrefab, canvas.transform);
        instance.transform.position = screenPoint;
        return instance.GetComponent<FloatingText>();
    }
}
