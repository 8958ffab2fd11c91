/*
 * Main-menu controller that survives scene loads as the only instance. Awake loads volume,
 * graphics level and the edge-detection toggle from PlayerPrefs into the UI and applies them.
 * SettingsChanged writes the UI back to PlayerPrefs and applies it again, and SettingsLoaded turns
 * the slider values into listener volume, screen resolution and quality settings. A quick.json
 * file in the persistent data path decides whether loading is offered and whether starting a new
 * game asks for confirmation. Both start paths load the loading scene first, then load the game
 * scene from a delayed coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;

public class CMainMenu : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; any later copy destroys itself.
    /// </summary>
    public static CMainMenu Instance;
    public string gameSceneNew;
    public string gameSceneLoad;
    public string gameSceneLoading;
    /// <summary>
    /// Set true by LoadSave and false by StartNew, so it records which start path was taken last.
    /// </summary>
    public bool isLoadSaveNeeded;

	public Slider sliderVolume;
	public Slider sliderGraphics;
	public Toggle toonFilter;
    public Button buttonLoading;
    public GameObject areUSureButton;
    /// <summary>
    /// Captured once in Awake, so repeated SettingsLoaded calls scale from the same base size
    /// rather than from an already reduced one.
    /// </summary>
    Resolution baseResolution;

    public void CloseApp()
    {
        Application.Quit();
    }

	public void RateApp()
	{
		Application.OpenURL ("https://play.google.com/store/apps/details?id="+Application.identifier);
	}

    void Awake()
    {
        // Any later copy is destroyed, so only the first, persistent instance remains.
        if (Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(transform.gameObject);
			// With no stored preference, volume defaults to 100 and graphics level to 2.
			sliderVolume.value = PlayerPrefs.GetInt ("Volume", 100);
			sliderGraphics.value = PlayerPrefs.GetInt ("Graphics", 2);
			baseResolution = Screen.currentResolution;

			toonFilter.isOn = false;
			if(PlayerPrefs.GetInt ("EdgeDetection", 0)==1)
			{
				toonFilter.isOn = true;
			}

			// Applies the restored values at startup, before the player touches any control.
			SettingsLoaded();

            string fpath = Application.persistentDataPath + "/quick.json";
            // Without a quick save there is nothing to load, so the load button is disabled.
            if (!File.Exists(fpath))
            {
                buttonLoading.interactable = false;
            }
        }
    }

	public void SettingsChanged()
	{
		// PlayerPrefs stores ints here, so slider values are rounded; for example, 72.6 is saved
		// as 73.
		PlayerPrefs.SetInt ("Volume", Mathf.RoundToInt(sliderVolume.value));
		PlayerPrefs.SetInt ("Graphics", Mathf.RoundToInt(sliderGraphics.value));
		if(toonFilter && toonFilter.isOn)
		{
			PlayerPrefs.SetInt ("EdgeDetection", 1);
		}
		else
		{
			PlayerPrefs.SetInt ("EdgeDetection", 0);
		}

		SettingsLoaded ();
	}

	public void SettingsLoaded()
	{
		// The slider value is treated as a percentage: 100 gives volume 1.0 and 50 gives 0.5.
		AudioListener.volume = sliderVolume.value/100;
		// Only screens wider than 1000 pixels are scaled down. With a 1920x1080 base, level 0
		// requests 768x432, levels 1 to 3 request 1280x720, and any other level or a narrower
		// screen keeps 1920x1080, always fullscreen.
		if (baseResolution.width > 1000 && sliderGraphics.value == 0) {
			Screen.SetResolution (Mathf.RoundToInt (baseResolution.width / 2.5f), Mathf.RoundToInt (baseResolution.height / 2.5f), true);
		} else if (baseResolution.width > 1000 && sliderGraphics.value <= 3) {
			Screen.SetResolution (Mathf.RoundToInt (baseResolution.width / 1.5f), Mathf.RoundToInt (baseResolution.height / 1.5f), true);
		} else {
			Screen.SetResolution (Mathf.RoundToInt (baseResolution.width), Mathf.RoundToInt (baseResolution.height), true);
		}

		// Level 0 gets texture limit 3 and no shadows; every other level gets hard shadows.
		if (sliderGraphics.value == 0) {
			QualitySettings.masterTextureLimit = 3;
            QualitySettings.shadows = ShadowQuality.Disable;
		} else {
			QualitySettings.shadows = ShadowQuality.HardOnly;
		}

		// Levels 1 to 3 share low shadow resolution and texture limit 2, while levels 4 and 5 step
		// up to limits 1 and 0 with medium and high shadows.
		if (sliderGraphics.value == 1 || sliderGraphics.value == 2 || sliderGraphics.value == 3) {
			QualitySettings.shadowResolution = ShadowResolution.Low;
			QualitySettings.masterTextureLimit = 2;
		} 
        
        if(sliderGraphics.value == 4)
        {
            QualitySettings.masterTextureLimit = 1;
            QualitySettings.shadowResolution = ShadowResolution.Medium;
        }
        else
        if (sliderGraphics.value == 5)
        {
            QualitySettings.masterTextureLimit = 0;
            QualitySettings.shadowResolution = ShadowResolution.High;
        }

		QualitySettings.antiAliasing = 2;

    }

    /// <summary>
    /// The loading scene loads right away and the save scene 1.5 seconds later; the coroutine
    /// outlives the first load because this object is DontDestroyOnLoad.
    /// </summary>
    public void LoadSave()
    {
        isLoadSaveNeeded = true;
        SceneManager.LoadScene(gameSceneLoading);
        StartCoroutine(LoadSceneLater(1.5f, gameSceneLoad));
    }

    /// <summary>
    /// When a quick save exists and sure is false, only the confirmation object is shown and no
    /// scene loads; passing true skips that check.
    /// </summary>
    public void StartNew(bool sure)
    {
        string fpath = Application.persistentDataPath + "/quick.json";
        if(!File.Exists(fpath) || sure)
        {
            isLoadSaveNeeded = false;
            SceneManager.LoadScene(gameSceneLoading);
            StartCoroutine(LoadSceneLater(1f, gameSceneNew));
        }
        else
        {
            areUSureButton.SetActive(true);
        }
    }

    /// <summary>
    /// Waits in scaled time, then loads the named scene.
    /// </summary>
    IEnumerator LoadSceneLater(float time,string sceneName)
    {
        yield return new WaitForSeconds(time);
        SceneManager.LoadScene(sceneName);
    }
}
