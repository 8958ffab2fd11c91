using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts a map marker on its object. The marker type's prefab needs a Text (on it or a child) for
/// SetMarkerText.
/// </summary>
public class CSimpleMarkerPlacer : MonoBehaviour
{
    [Header("Id типа маркера в CMapDrawer.markerTypes:")]
    public int markerId;

    private Text markerText;

    IEnumerator Start()
    {
        CGameManager gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        // The map's arrow takes markers[1] as the player's: CWorld adds it when the world starts
        // and the loading screen goes, so this marker waits until then.
        while (gameManager.uiLoadingScreen.activeSelf)
            yield return null;
        GameObject marker = gameManager.mapDrawer.AddMarker(markerId, gameObject);
        markerText = marker.GetComponentInChildren<Text>(true);
    }

    public void SetMarkerText(string text)
    {
        markerText.text = text;
    }
}
