/*
 * Shows cross-promotion pop-ups for other apps in three layouts: a triple banner, a single panel,
 * and a small icon that is static, animated or video. The ad data comes from the loader's current
 * asset bundle. Awake fetches that data, and once the loader's GetVideos coroutine calls back,
 * UpdateBundleInfo attaches tracking codes from a CSV and drops ads that cannot be shown. Each
 * Show method picks ads by weighted random draw, loads their assets into loadedObjects and wires
 * buttons to OpenTenjin. ClosePopup hides every window and unloads what the Show methods loaded,
 * and currentPopupType records which layout is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;

public class CrossPromoPopUp : MonoBehaviour
{
    /// <summary>
    /// Drives playback for the video icon; its first-frame event is what swaps the icon panels in
    /// ShowAnimatedIconPanel.
    /// </summary>
    public MediaPlayerCtrl mediaPlayerCtrl;

    [Header("Triple Window")]
    [SerializeField] GameObject tripleWindow;
    /// <summary>
    /// Banner slots; their count sets how many distinct ads ShowMultiPromoBanners needs, and each
    /// slot's object must also carry a Button.
    /// </summary>
    [SerializeField] Image[] tripleImages;

    [Header("Panel Window")]
    [SerializeField] GameObject panelWindow;
    [SerializeField] Image panelImage;
    [SerializeField] Button panelButton;

    [Header("Icon Window")]
    [SerializeField] GameObject iconWindow;
    [SerializeField] GameObject staticIconPanel;
    [SerializeField] GameObject animatedIconPanel;
    [SerializeField] Text[] gameNameTextFields;
    [SerializeField] Image iconImage;
    [SerializeField] AnimateTexture animatedImage;
    [SerializeField] VideoPlayer videoPlayer;
    [SerializeField] Button iconButton;

    public enum PromoCSVFormat
    {
        AppleID = 0,
        AndroidBundleID = 1,
        iOSBundleID = 2,
        BannerTexture = 3,
        PanelTexture = 4,
        IconTexture = 5,
        iOSSupported = 6,
        AndroidSupported = 7,
        Force = 8
    }

    /// <summary>
    /// Set only by UpdateBundleInfo; every Show method reads adInfo from it, so it must be assigned
    /// before any popup is requested.
    /// </summary>
    PromoDataObject gameDataObj;
    /// <summary>
    /// Assets loaded from the bundle by the Show methods; ClosePopup unloads and empties this list,
    /// so each loaded sprite or animation is released once.
    /// </summary>
    List<Object> loadedObjects = new List<Object>();

    public PopupTypes currentPopupType { get; private set; }
    /// <summary>
    /// Holds the last instance whose Awake ran; a second popup object in the scene replaces the
    /// first here.
    /// </summary>
    public static CrossPromoPopUp instance;

    public enum PopupTypes
    {
        None = 0,
        TripleWindow = 1,
        PanelWindow = 2,
        Icon = 3
    }

    void Awake()
    {
        instance = this;

        // UI Buttons receive no clicks without an EventSystem, so one with a standalone input
        // module is created when the scene has none.
        if (EventSystem.current == null)
        {
            GameObject eventSystemObj = new GameObject();   // These shouldn't be on the canvas object.
            eventSystemObj.AddComponent<EventSystem>();
            eventSystemObj.AddComponent<StandaloneInputModule>();
        }

        // Promo data is fetched only when a bundle is already loaded; otherwise gameDataObj stays
        // unset until UpdateBundleInfo is called directly.
        if (CrossPromoBundleLoader.inst != null && CrossPromoBundleLoader.inst.currentBundle != null)
        {
            PromoDataObject promoData = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<PromoDataObject>("PromoData");

            // UpdateBundleInfo is deferred to the callback of GetVideos, so its IsVideoAvailable
            // checks run only after that coroutine reports completion.
            StartCoroutine(CrossPromoBundleLoader.inst.GetVideos(promoData, () =>
            {
                UpdateBundleInfo(promoData);
            }));
        }

        currentPopupType = PopupTypes.None;
    }

    public void UpdateBundleInfo(PromoDataObject _dataObj)
    {
        gameDataObj = _dataObj;

        //Import the Tenjin data
        TextAsset tenjinCodesCSV = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<TextAsset>("TenjinCodesAndroid.csv");

        //Import data from the CSV
        for (int a = 0; a < gameDataObj.adInfo.objects.Count; a++)
        {
            // Every ad first gets an empty dictionary, so ads absent from the CSV, or all ads when
            // the CSV is missing, end up with no codes and are removed by the filter below.
            gameDataObj.adInfo.objects[a].tenjinCodes = new Dictionary<string, string>();
        }

        if (tenjinCodesCSV)
        {
            // The first row holds headers, and its columns after the first are Android bundle IDs
            // of promoted apps.
            string[] tenjinCodeLines = tenjinCodesCSV.text.Trim().Split('\n');
            string[] tenjinHeaders = tenjinCodeLines[0].Trim().Split(',');

            for (int i = 1; i < tenjinCodeLines.Length; i++)
            {
                string[] tenjinCodeElements = tenjinCodeLines[i].Trim().Split(',');
                // Each later row maps one app identifier in column 0 to a code per promoted app.
                // Example: header "x,com.a,com.b" and row "com.me,c1,c2" give the ad for com.a the
                // entry com.me→c1 and the ad for com.b the entry com.me→c2.
                string codeIdentifier = tenjinCodeElements[0];

                for (int h = 1; h < tenjinCodeElements.Length; h++)
                {
                    // Header cells are not trimmed individually, so a space after a comma stops
                    // that column from matching any bundle ID.
                    string bundleID = tenjinHeaders[h];

                    for (int a = 0; a < gameDataObj.adInfo.objects.Count; a++)
                    {
                        if (gameDataObj.adInfo.objects[a].androidBundleID == bundleID)
                        {
                            // Dictionary.Add throws if the same row key appears twice for one
                            // bundle ID, which ends the import at that point.
                            gameDataObj.adInfo.objects[a].tenjinCodes.Add(codeIdentifier, tenjinCodeElements[h].Trim());
                        }
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Tenjin codes not found! All titles will be disabled");
        }


        //Remove platform and video non available apps from display list
        int totalCrossAppsCount = gameDataObj.adInfo.count;

        // An ad is dropped when it promotes this very app, is not flagged for the platform, has no
        // non-empty code keyed by this app's identifier, or has no video file on disk. The
        // ContainsKey test must come before the indexer, which throws on a missing key.
        for (int i = 0; i < totalCrossAppsCount; i++)
        {
            if (Application.identifier == gameDataObj.adInfo.objects[i].GetPlatformDependantBundleID() ||
                !gameDataObj.adInfo.objects[i].GetPlatformSupport() ||
                !gameDataObj.adInfo.objects[i].tenjinCodes.ContainsKey(Application.identifier) ||
                string.IsNullOrEmpty(gameDataObj.adInfo.objects[i].tenjinCodes[Application.identifier]) ||
                  !gameDataObj.adInfo.objects[i].IsVideoAvailable())//Video clip not found

            {
                // RemoveAt shifts later ads down and rescales the remaining weightings to total
                // 100. The index is stepped back so the ad now at i is tested too, and the loop
                // bound shrinks with the set.
                gameDataObj.adInfo.RemoveAt(i);
                totalCrossAppsCount--;
                i--;
            }
        }
    }

    /// <summary>
    /// Shows the promo icon with the default (centre right) position and scale
    /// </summary>
    public void ShowSmallIcon()
    {
        // Every Show method returns silently when the loader's CanShowPopups says no.
        if(!CrossPromoBundleLoader.inst.CanShowPopups())
        {
            return;
        }

        int selectedObjectIndex;
        PromoData selectedPromo = null;
        try
        {
            // A forced option is returned directly. Otherwise the index is -1 when the roll is not
            // used up by the weightings, e.g. weights summing to 90 and a roll of 95.
            selectedPromo = gameDataObj.adInfo.GetRandom(out selectedObjectIndex);
        }
        catch (System.IndexOutOfRangeException ex)
        {
            Debug.LogException(ex);
            return;
        }

        if (selectedObjectIndex < 0)
        {
            Debug.LogError("No ad to show selected");
            Analytics.CustomEvent("Cross Promo No ad to show");
            return;
        }

        iconWindow.SetActive(true);
        currentPopupType = PopupTypes.Icon;

        // && binds tighter than ||, so the static icon is used when forced, or when the promo has
        // neither an animated texture nor a video clip.
        if (CrossPromoBundleLoader.inst.forceStaticIcon || string.IsNullOrEmpty(selectedPromo.animatedIconTexture)
            && string.IsNullOrEmpty(selectedPromo.videoClipName))
        {
            //Show static icon
            Sprite s = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedPromo.smallIconSprite);
            // Tracked so ClosePopup can unload it.
            loadedObjects.Add(s);

            if (animatedImage != null)
                animatedImage.Disable();

            if (iconImage != null)
            {
                iconImage.sprite = s;
                iconImage.color = Color.white;
                iconImage.enabled = true;
            }

            if (staticIconPanel != null) staticIconPanel.SetActive(true);
            if (animatedIconPanel != null) animatedIconPanel.SetActive(false);
        }
        else if (string.IsNullOrEmpty(selectedPromo.videoClipName))
        {
            //Show animated icon
            AnimatedTextureData s = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<AnimatedTextureData>(selectedPromo.animatedIconTexture);
            loadedObjects.Add(s);

            if (animatedImage != null)
            {
                animatedImage.InitTextureData(s);
                animatedImage.Enable();
            }

            if (iconImage != null)
                iconImage.enabled = false;

            if (staticIconPanel != null) staticIconPanel.SetActive(false);
            if (animatedIconPanel != null) animatedIconPanel.SetActive(true);
        }
        else
        {
            // With a video clip the panels are not switched here; ShowAnimatedIconPanel does that
            // once the first frame is ready, and until then the panels keep their current state.
            if (videoPlayer != null && animatedImage != null)
            {
                animatedImage.Disable();
                animatedImage.Image.enabled = true;
                animatedImage.Image.color = Color.white;

                // Subscribed once per load and removed by the handler itself, so handlers do not
                // pile up across repeated icon shows.
                mediaPlayerCtrl.OnVideoFirstFrameReady += ShowAnimatedIconPanel;

                // The clip is read from the local path the loader reports, the same path
                // IsVideoAvailable checked during filtering.
                string clipSource = "file://" + CrossPromoBundleLoader.inst.VideoFileLocation(selectedPromo.videoClipName);
                mediaPlayerCtrl.Load(clipSource);
                mediaPlayerCtrl.m_bLoop = true;
            }
        }

        //Setup display elements for the selected app
        if (gameNameTextFields != null)
        {
            for (int i = 0; i < gameNameTextFields.Length; i++)
            {
                gameNameTextFields[i].text = selectedPromo.appName;
            }
        }

        // Old listeners are cleared first, so repeated Show calls cannot stack handlers that would
        // open several URLs on one tap.
        iconButton.onClick.RemoveAllListeners();
        // The code is looked up at click time; the filter in UpdateBundleInfo kept only ads that
        // have a code for this identifier.
        iconButton.onClick.AddListener(() => OpenTenjin(selectedPromo.tenjinCodes[Application.identifier]));
    }

    void ShowAnimatedIconPanel()
    {
        // Our icon was really a video in disguise, so it works once it's loaded. Swap around
        if (iconImage != null) iconImage.enabled = false;

        if (staticIconPanel != null) staticIconPanel.SetActive(false);
        if (animatedIconPanel != null) animatedIconPanel.SetActive(true);

        // Unsubscribing inside the handler makes the panel swap happen once per subscription.
        mediaPlayerCtrl.OnVideoFirstFrameReady -= ShowAnimatedIconPanel;
    }

    /// <summary>
    /// Shows the promo icon with a custom anchored position and the default scale
    /// </summary>
    /// <param name="_position"> The anchored position of the icon object </param>
    public void ShowSmallIcon(Vector2 _position)
    {
        // The position is applied before showing and never reset, so later calls to the
        // parameterless overload keep it.
        RectTransform iconRect = iconWindow.GetComponent<RectTransform>();
        iconRect.anchoredPosition = _position;
        ShowSmallIcon();
    }

    /// <summary>
    /// Shows the promo icon with a custom anchored position and scale
    /// </summary>
    /// <param name="_position"> The anchored position of the icon object </param>
    /// <param name="_scale"> The scale of the icon object </param>
    public void ShowSmallIcon(Vector2 _position, Vector3 _scale)
    {
        RectTransform iconRect = iconWindow.GetComponent<RectTransform>();
        // Scale is set first, then the position overload runs and shows the icon; the scale
        // likewise persists for later calls.
        iconRect.localScale = _scale;
        ShowSmallIcon(_position);
    }

    public void RemoveSmallIcon(System.Action onIconRemove)
    {
        // If we're using a statically created icon, close it immediately
        if (CrossPromoBundleLoader.inst.forceStaticIcon)
        {
            // ClosePopup is skipped when no static panel is assigned, but the callback runs either
            // way, immediately and synchronously.
            if (staticIconPanel != null)
                ClosePopup();
            onIconRemove?.Invoke();
        }
        // Otherwise, disable and have a coroutine wait until ready to kill it
        else
        {
            // Here the callback waits until the coroutine has stopped the video.
            StartCoroutine(RemoveIconWhenVideoStopped(onIconRemove));
        }
    }

    IEnumerator RemoveIconWhenVideoStopped(System.Action onIconRemove)
    {
        // The image and its texture are cleared before the stop, so the last frame is hidden while
        // the player winds down.
        animatedImage.Image.enabled = false;
        animatedImage.Image.texture = null;
        videoPlayer.Stop();

        // Waits one frame at a time until the player reports it has stopped; the window closes
        // only after that.
        while (videoPlayer.isPlaying)
            yield return null;

        iconWindow.SetActive(false);
        ClosePopup();

        // Invoked last, so the caller sees the icon already closed and its assets unloaded.
        onIconRemove?.Invoke();
    }

    public void ShowPromoPanel()
    {
        if (!CrossPromoBundleLoader.inst.CanShowPopups())
        {
            return;
        }

        int selectedObjectIndex;
        PromoData selectedPromo = null;
        try
        {
            selectedPromo = gameDataObj.adInfo.GetRandom(out selectedObjectIndex);
        }
        catch (System.IndexOutOfRangeException ex)
        {
            Debug.LogException(ex);
            return;
        }
        if (selectedObjectIndex < 0)
        {
            Debug.LogError("No ad to show selected");
            Analytics.CustomEvent("Cross Promo No ad to show");
            return;
        }

        panelWindow.SetActive(true);
        currentPopupType = PopupTypes.PanelWindow;

        //Show elements
        Sprite s = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedPromo.promoPanelSprite);
        loadedObjects.Add(s);
        panelImage.sprite = s;
        // A white tint draws the sprite in its own colours.
        panelImage.color = Color.white;

        panelButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(() => OpenTenjin(selectedPromo.tenjinCodes[Application.identifier]));
    }

    public void ShowMultiPromoBanners()
    {
        if(!CrossPromoBundleLoader.inst.CanShowPopups())
        {
            return;
        }
        // With fewer ads than slots the window can never be filled with distinct ads, so no draw
        // is attempted.
        if (gameDataObj.adInfo.count < tripleImages.Length) return;  //Not enough ads for this type of banner

        List<PromoData> selectedAds = new List<PromoData>();
        List<int> selectedAdIndecies = new List<int>();
        int attempts = 0;  //A failsafe to prevent the while loop from locking up
        while (selectedAds.Count < tripleImages.Length)
        {
            //Select an ad to try to display:
            int selectedObjectIndex;
            // Already chosen indices are excluded and the forced option is ignored, so each draw
            // can only land on a new index. The roll range shrinks by the excluded weight.
            PromoData selectedPromo = gameDataObj.adInfo.GetRandom(out selectedObjectIndex, true, selectedAdIndecies.ToArray());
            // An index of -1 abandons the whole banner, not just this draw.
            if (selectedObjectIndex < 0)
            {
                Debug.LogError("No ad to show selected");
                Analytics.CustomEvent("Cross Promo No ad to show");
                return;
            }

            // Contains also catches two entries that refer to the same PromoData object.
            if (!selectedAds.Contains(selectedPromo))//Only add unique ads
            {
                selectedAds.Add(selectedPromo);
                selectedAdIndecies.Add(selectedObjectIndex);
            }

            attempts++;
            // The loop stops after 51 draws, and a partial selection is then rejected below.
            if (attempts > 50) break;
        }

        if (selectedAds.Count != tripleImages.Length) return;

        tripleWindow.SetActive(true);
        currentPopupType = PopupTypes.TripleWindow;

        //Set up the triple banner buttons and elements
        for (int i = 0; i < tripleImages.Length; i++)
        {
            // Each banner image must carry a Button on the same object, because GetComponent
            // returns null otherwise.
            Button b = tripleImages[i].GetComponent<Button>();
            b.onClick.RemoveAllListeners();

            // The per-iteration local matters. A lambda that captured i would see its final value,
            // tripleImages.Length, and index past the list when clicked.
            PromoData selectedAd = selectedAds[i];
            b.onClick.AddListener(() => OpenTenjin(selectedAd.tenjinCodes[Application.identifier]));

            Sprite s = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedAds[i].bannerSprite);
            loadedObjects.Add(s);
            tripleImages[i].sprite = s;
            tripleImages[i].color = Color.white;
        }
    }

    /// <summary>
    /// Every window, image and videoPlayer reference here is used without a null check, so all of
    /// these serialized fields must be assigned, unlike in ShowSmallIcon.
    /// </summary>
    public void ClosePopup()
    {
        tripleWindow.SetActive(false);
        panelWindow.SetActive(false);
        iconWindow.SetActive(false);
        currentPopupType = PopupTypes.None;

        // Sprite references are dropped first, so the images no longer point at the assets being
        // released.
        panelImage.sprite = null;
        iconImage.sprite = null;
        for (int i = 0; i < tripleImages.Length; i++)
        {
            tripleImages[i].sprite = null;
        }
        videoPlayer.clip = null;


        int objCount = loadedObjects.Count;
        // Walking backward lets RemoveAt drop each entry without shifting the ones not yet
        // visited.
        for (int i = objCount - 1; i >= 0; i--)
        {
            Resources.UnloadAsset(loadedObjects[i]);
            loadedObjects.RemoveAt(i);
        }
        // UnloadUnusedAssets then frees anything else left unreferenced once the sprites were
        // cleared.
        Resources.UnloadUnusedAssets();

        #region GarbageCollector
        for (int i = 0; i < 8; i++)
        {

            System.GC.Collect();
        }
        #endregion GarbageCollector
    }

    void OpenAppsflyer(string _appleID, string _androidID, PopupTypes _popupType)
    {
        // Placeholders are replaced one at a time. The campaign is the URL-escaped product name
        // and the ad set is the popup type's name, e.g. PanelWindow.
        string url = "https://app.appsflyer.com/{APPID}?pid=CrossPromo&c={CAMPAIGN}&af_adset={ADSET}";
        url = url.Replace("{CAMPAIGN}", UnityWebRequest.EscapeURL(Application.productName));
        url = url.Replace("{ADSET}", _popupType.ToString());

        // The app ID slot takes the Android ID.
        url = url.Replace("{APPID}", _androidID);

        Application.OpenURL(url);
    }

    void OpenTenjin(string _tenjinCode)
    {
        //Tenjins way to open up a url to open the app store
        string url = "https://track.tenjin.io/v0/click/" + _tenjinCode;

        //Request the advertising identifier
        string advId = null;
        string err = null;
        // If the request is accepted, the callback may run after this method returns, and the URL
        // is opened inside it with the identifier appended as advertising_id.
        bool ret = Application.RequestAdvertisingIdentifierAsync(
        (string advertisingId, bool trackingEnabled, string error) =>
        {
          //Checkout https://docs.unity3d.com/ScriptReference/Application.RequestAdvertisingIdentifierAsync.html
          //for more
          advId = advertisingId;
          err = error;

          //The id arrives here, after the request has returned: we add it as a parameter to the url
          Debug.Log("Opening cross promo URL: " + url + "?advertising_id=" + advId);
          Application.OpenURL(url + "?advertising_id=" + advId);
        }
        );
        //Without an advertising id the callback never runs, so the url opens without it
        if (!ret)
        {
            Debug.Log("Opening cross promo URL: " + url);

            Application.OpenURL(url);
        }
    }
}
