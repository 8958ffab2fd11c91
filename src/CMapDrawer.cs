/*
 * Builds and maintains a world map UI. DrawMap paints one texture pixel per world cell, tinting
 * cells not yet revealed with speckled fog and shading the others by type and contents. AddMarker
 * spawns markers from templates into a list; Awake adds the custom marker first. The custom-marker
 * methods and a coroutine that restarts itself every 0.01 s treat entry 0 as that marker. The
 * coroutine moves every marker to its watched object and drops markers whose object is gone. It
 * also places an on-screen pointer using entries 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;

public class CMapDrawer : MonoBehaviour
{

    /// <summary>
    /// Base fog colour. Each undiscovered pixel adds a random 0 to 0.05 to every channel.
    /// </summary>
    public Color fowColor;
    /// <summary>
    /// Maps a cell type to a colour. GetColor returns black for any type not listed.
    /// </summary>
    public CmapDrawerColor[] colors;
    public CmapMarker[] markerTypes;
    public GameObject mapGraphicObject;
    public Image mapMarkerImage;
    public GameObject mapCustomMarkerObject;

    [FMODUnity.EventRef]
    public string FMODEvent_marker_move;
    private FMOD.Studio.EventInstance FMODEventInstance_marker_move;

    private CGameManager gameManager;

    public RectTransform rectUI;
    public ScrollRect scrollRect;
    public RectTransform contentRect;
    private Texture2D texture;
    private Image image;

    private Vector3 vec;
    private Vector3 markerPosition;

    /// <summary>
    /// Offset added in FocusViewOnMarker to the content position.
    /// </summary>
    public Vector2 scrollViewSize;

    /// <summary>
    /// When false, DrawMap colours every cell as if discovered.
    /// </summary>
    public bool needToBeDiscovered = true;

    private List<CmapMarker> markers = new List<CmapMarker>();

    /// <summary>
    /// Map units per world cell, used for the map size, marker positions and the reverse mapping in
    /// MoveCustomMarker. Example: worldSize 200 gives a 1000×1000 map.
    /// </summary>
    private float scale = 5f;

    WaitForSeconds shortWait = new WaitForSeconds(0.01f);

    private void Awake()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

        image = mapGraphicObject.GetComponent<Image>();
        rectUI = image.rectTransform;

        FMODEventInstance_marker_move = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_marker_move);

        // Adding the custom marker first gives it index 0 when a template with id 0 exists.
        AddMarker(0, mapCustomMarkerObject);

        StartCoroutine(CoroutinedUpdate());
    }

    public void DrawMap()
    {


        rectUI.sizeDelta = new Vector2(gameManager.world.worldSize * scale, gameManager.world.worldSize * scale);
        // Destroys the previous texture before it is replaced.
        if (texture)
            Destroy(texture);
        // One RGB24 pixel per cell, without mipmaps, with worldSize rounded to whole pixels.
        texture = new Texture2D(Mathf.RoundToInt(gameManager.world.worldSize), Mathf.RoundToInt(gameManager.world.worldSize), TextureFormat.RGB24, false);
        image.material.mainTexture = texture;

        for (int x = 0; x < texture.width; x++)
        {
            for (int y = 0; y < texture.height; y++)
            {
                Color color = fowColor;
                color.r += UnityEngine.Random.Range(0f, 0.05f);
                color.g += UnityEngine.Random.Range(0f, 0.05f);
                color.b += UnityEngine.Random.Range(0f, 0.05f);
                // A discovered cell, or any cell when discovery is not required, takes its type
                // colour, and the fog tint is dropped.
                if (gameManager.world.cells[x][y].discovered || !needToBeDiscovered)
                {
                    color = GetColor(gameManager.world.cellColorsMap[x][y].cellType);

                    try
                    {
                        // Darkens a cell by 0.1 when its first object's prefab is on layer 13 and
                        // lightens it by 0.02 when a monument occupies it. An exception stops
                        // these adjustments where it was thrown, and the pixel keeps the colour
                        // reached so far.
                        if (gameManager.world.cells[x][y].objects.Count > 0 && gameManager.world.cells[x][y].objects[0].prefab.layer == 13)
                        {
                            color.r -= 0.1f;
                            color.g -= 0.1f;
                            color.b -= 0.1f;
                        }

                        if (gameManager.world.cells[x][y].monumentOccupied)
                        {
                            color.r += 0.02f;
                            color.g += 0.02f;
                            color.b += 0.02f;
                        }
                    } catch (Exception)
                    {

                    }
                }

                texture.SetPixel(x, y, color);
            }
        }


        texture.Apply();
        // Point filtering keeps cell edges sharp at the 5× display size.
        texture.filterMode = FilterMode.Point;
    }

    private Color GetColor(float type)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            // Uses exact float equality, so a cell type must match a table entry exactly.
            if (colors[i].cellType == type)
            {
                return colors[i].color;
            }
        }

        return Color.black;
    }

    public void SetViewLocation(Vector2 loc)
    {
        // Normalized scroll position is the coordinate divided by worldSize. Example: loc (50,
        // 150) in a 200-cell world gives 0.25 horizontal and 0.75 vertical.
        scrollRect.verticalNormalizedPosition = 1f / gameManager.world.worldSize * loc.y;
        scrollRect.horizontalNormalizedPosition = 1f / gameManager.world.worldSize * loc.x;

    }

    /// <summary>
    /// Copies the first template whose id matches, instantiates its prefab under the map and
    /// records the live marker. It returns the spawned object, or null if no template matches. A
    /// disabled marker stays hidden until RevealMarker is called with its revealId; an enabled one
    /// reports an unseen map update.
    /// </summary>
    public GameObject AddMarker(int id, GameObject wathedObject, bool enabledMarker = true, int revealId = 0)
    {
        GameObject markerWorldObject = null;
        for (int i = 0; i < markerTypes.Length; i++)
        {
            if (markerTypes[i].id == id)
            {
                CmapMarker marker = new CmapMarker();
                marker.copyFrom(markerTypes[i]);
                GameObject go = Instantiate(markerTypes[i].prefab, rectUI.gameObject.transform);
                Image markerImage = go.GetComponent<Image>();
                markerImage.sprite = markerTypes[i].sprite;

                if (wathedObject)
                    markerImage.rectTransform.localPosition = new Vector3(wathedObject.transform.position.x / gameManager.world.cellSize * scale, -wathedObject.transform.position.z / gameManager.world.cellSize * scale + 32, 0);
                marker.worldObject = go;
                marker.image = markerImage;
                marker.wathedObject = wathedObject;
                marker.revealId = revealId;
                marker.animator = go.GetComponent<Animator>();
                markers.Add(marker);
                markerWorldObject = go;
                if (!enabledMarker)
                {
                    go.SetActive(false);
                }
                else
                {
                    if (gameManager.unseenUpdatesMap)
                        gameManager.unseenUpdatesMap.UnseenAdded();
                }

                break;
            }
        }
        return markerWorldObject;
    }

    public void RevealMarker(int id)
    {
        // Id 0 is ignored, so markers left at the default revealId of 0 are never revealed here.
        // Every matching hidden marker is shown and counted as an unseen update.
        if (id == 0)
            return;
        foreach (var item in markers)
        {
            if (item.revealId == id)
                if (!item.worldObject.activeInHierarchy)
                {
                    if (gameManager.unseenUpdatesMap)
                        gameManager.unseenUpdatesMap.UnseenAdded();
                    item.worldObject.SetActive(true);
                }
        }
    }

    public void FocusViewOnMarker(int markerId)
    {
        // Id 0 is ignored. The first marker with a matching revealId is scrolled into view, offset
        // by scrollViewSize, and highlighted.
        if (markerId == 0)
            return;


        foreach (var item in markers)
        {
            if (item.revealId == markerId)
            {                
                contentRect.transform.localPosition = new Vector3((-item.wathedObject.transform.position.x / gameManager.world.cellSize * scale + scrollViewSize.x), gameManager.world.worldSize * scale - item.wathedObject.transform.position.z / gameManager.world.cellSize * scale + scrollViewSize.y, 0);
                if (item.animator)
                    item.animator.SetTrigger("Highlight");
                break;
            }
        }

    }

    public void UpdateMarkers()
    {

        // Walks backwards so that RemoveAt does not skip entries. Markers whose watched object was
        // destroyed are removed and their UI destroyed.
        for (int i = markers.Count - 1; i >= 0; i--)
        {
            CmapMarker marker = markers[i];
            if (marker.wathedObject)
            {
                // y is measured from the map's top edge. Example: worldSize 200 and cellSize 2
                // with an object at z 100 give 50 cells, or 250 units, so y = -(1000 - 250) =
                // -750.
                marker.image.rectTransform.anchoredPosition = new Vector3(marker.wathedObject.transform.position.x / gameManager.world.cellSize * scale, -(gameManager.world.worldSize * scale - marker.wathedObject.transform.position.z / gameManager.world.cellSize * scale), 0);
            }
            else
            {
                markers.RemoveAt(i);
                Destroy(marker.worldObject);
            }
        }

    }

    public void MoveCustomMarker(Vector2 vec)
    {
        FMODEventInstance_marker_move.start();
        mapMarkerImage.gameObject.SetActive(true);
        markers[0].image.rectTransform.anchoredPosition = new Vector3(vec.x, vec.y, 0);

        // Reverses the map mapping. Example: vec (250, -750) with cellSize 2 and worldSize 200
        // gives world x 100 and z -300 + 400 = 100.
        mapCustomMarkerObject.transform.position = new Vector3(((vec.x * gameManager.world.cellSize) / scale), 0, (vec.y * gameManager.world.cellSize ) / scale + gameManager.world.cellSize * gameManager.world.worldSize);
    }

    public void HideCustomMarker()
    {

        markers[0].image.rectTransform.anchoredPosition = new Vector3(-9999, -9999, 0);
        mapMarkerImage.gameObject.SetActive(false);

    }

    IEnumerator CoroutinedUpdate()
    {

        yield return shortWait;

        // At least two markers are needed, because the pointer direction uses entries 0 and 1.
        if (markers.Count >= 2)
        {
            UpdateMarkers();


            // Within 14 units of the player, the pointer sits at the custom marker's projected
            // screen point. Otherwise it uses the direction from entry 1 to entry 0, rotated 45°
            // and scaled to the screen. A coordinate outside the screen is pulled to 32 px from
            // that edge. Example: width 1920 and vec.x 0.7 give 2304, which is clamped to 1888.
            if (markers[0].wathedObject && Vector3.Distance(markers[0].wathedObject.transform.position, gameManager.playerObjectTransform.position) < 14f)
            {
                markerPosition = gameManager.playerCamera.WorldToScreenPoint(markers[0].wathedObject.transform.position);
            }
            else
            {
                vec = Quaternion.Euler(0, 0, 45) * Vector3.Normalize(-markers[1].image.rectTransform.position + markers[0].image.rectTransform.position);

                var markerX = vec.x * Screen.width + Screen.width / 2f;
                if (markerX > Screen.width)
                    markerX = Screen.width - 32;
                if (markerX < 0)
                    markerX = 32;

                var markerY = vec.y * Screen.height + Screen.height / 2f;
                if (markerY > Screen.height)
                    markerY = Screen.height - 32;
                if (markerY < 0)
                    markerY = 32;

                markerPosition.Set(markerX, markerY, 0);

            }

            mapMarkerImage.rectTransform.position = markerPosition;
        }

        // Restarts the loop, so markers refresh roughly every 0.01 s for the object's lifetime.
        StartCoroutine(CoroutinedUpdate());
    }

}

/// <summary>
/// A colour matched to cells by exact cellType equality in GetColor.
/// </summary>
[Serializable]
public class CmapDrawerColor
{
    public Color color;
    public float cellType;
}

/// <summary>
/// Serves as both an inspector template and a live marker record. copyFrom copies only id, sprite
/// and prefab; AddMarker fills revealId and the runtime references.
/// </summary>
[Serializable]
public class CmapMarker
{
    public int id;
    public int revealId;
    public Sprite sprite;
    public GameObject prefab;
    [HideInInspector]
    public GameObject worldObject;
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public Image image;
    [HideInInspector]
    public GameObject wathedObject;

    public void copyFrom(CmapMarker from)
    {
        this.id = from.id;
        this.sprite = from.sprite;
        this.prefab = from.prefab;
    }
}
