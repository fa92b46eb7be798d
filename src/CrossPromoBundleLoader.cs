/*
 * Loads one promotional asset bundle for the app from the source chosen by loadType: an
 * editor-time file, a versioned cached download, or a default bundle shipped in streaming assets.
 * Start calls LoadBundle, and the cloud and local-network modes also listen to Remote Settings, so
 * a later CrossPromoBundleVersion either falls back to the default bundle (0) or downloads that
 * version. Every successful load goes through SetLocalBundle, which swaps out the old bundle,
 * optionally builds the canvas and panel, raises localBundleSetEvent, then saves any video clips
 * named in the bundle's PromoData before passing that data to the popup. currentBundle,
 * crossPromoEnabled and isBusyUpdatingAssetBundle together decide CanShowPopups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CrossPromoBundleLoader : MonoBehaviour {
	/// <summary>
	/// Set by the first instance to run Awake; any later instance destroys itself.
	/// </summary>
	public static CrossPromoBundleLoader inst; // singleton reference to this object for the app

	public enum LoadType {
		directLocalAssets,  //Editor Time load
		cloudStorage,       //Gets the bundle from veltenors cloud storage
		directLocalStreamingAssets, //load from streaming asset
		localNetwork,		//Load over network from the machines lan address
	}
	[Tooltip("Where are we getting the Promo bundle from. Local Editor | Veltenor Website | Default bundle in streaming assets")]
	public LoadType loadType;	
	public string directLocalAssetsURL = "promobundle";
	public string cloudStorageURL = "{VELTENOR WEBSITE}";

	/// <summary>
	/// FullURL and ManifestURL use this base for every load type other than cloudStorage.
	/// </summary>
	public string localNetworkURL = "http://10.1.4.49:8080";//Files are served from a 'bucket' folder structure on the veltenor site

	public enum Buckets {
		prod,
		dev
	}
	/// <summary>
	/// Written into cloud URLs by its enum name, e.g. "prod".
	/// </summary>
	public Buckets cloudBucket;


	[Header("Asset Bundle Name")]
	public string bundleName = "crosspromo"; //file name of the asset bundle, stored in the cloud storage, we need this to point to the right file
	/// <summary>
	/// URL-escaped into every remote path, so bundles and videos are looked up per plugin version.
	/// </summary>
	static public string pluginVersion = "2017.4b"; //dictates what version of the cross promo plugin the bundle is targeting

	/// <summary>
	/// Stays 1 until a Remote Settings update overwrites it.
	/// </summary>
	private int remoteVersion = 1;
	private bool crossPromoEnabled = true;

	/// <summary>
	/// PlayerPrefs key holding the version of the last bundle downloaded and set; a value of 0 or
	/// less makes LoadBundle use the default bundle instead.
	/// </summary>
	static public string lastSuccessfulBundleVersionKey = "CrossPromoVersion";
	static public string lastSuccessfulPluginVersionKey = "CrossPromoPluginVersion";

	[Header("Should we generate canvas/popup instances?")]
	public bool generateCrossPromoGameObjects = false;

	[Header("To load the panel and/or canvas from binary, assign them here")]
	public GameObject panelPrefab;
	public GameObject canvasPrefab;

	[Header("Override to use static icon")]
	public bool forceStaticIcon;
	private bool crossPromoPanel;
	/// <summary>
	/// True while a download request is in flight; CanShowPopups returns false during that time.
	/// </summary>
	private bool isBusyUpdatingAssetBundle = false;
	[System.NonSerialized]
	public AssetBundle currentBundle;

	internal DebugLogging logging = new DebugLogging(DebugLogging.DebugTypes.None);

	public delegate void CrossPromoEvent();
	public event CrossPromoEvent localBundleSetEvent;

	/// <summary>
	/// With the default fields in cloud mode this gives cloudStorageURL +
	/// "/prod/2017.4b/Android/crosspromo".
	/// </summary>
	public string FullURL() {
		string url;
		if(loadType == LoadType.cloudStorage) // load from veltenor cloud storage
			url = cloudStorageURL + "/" + cloudBucket + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + bundleName;
		else
			url = localNetworkURL + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + bundleName;
		return url;
	}

	/// <summary>
	/// Always uses the cloud base and bucket, whatever loadType is, and has no platform folder.
	/// </summary>
	public string VideoURL(string videoFilename) {
		return cloudStorageURL + "/" + cloudBucket + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + videoFilename;
	}
	/// <summary>
	/// Videos sit flat in persistentDataPath, so two entries with the same clip name share one
	/// file.
	/// </summary>
	public string VideoFileLocation(string videoFilename) {
		return Application.persistentDataPath + "/" +  videoFilename;
	}

	/// <summary>
	/// Same folder as FullURL, but the file is named after the platform, e.g.
	/// ".../Android/Android".
	/// </summary>
	public string ManifestURL() {
		string url;
		if(loadType == LoadType.cloudStorage) // load from veltenor cloud storage
			url = cloudStorageURL + "/" + cloudBucket + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + UnityWebRequest.EscapeURL(platformName);
		else
			url = localNetworkURL + "/" + UnityWebRequest.EscapeURL(pluginVersion) + "/" + UnityWebRequest.EscapeURL(platformName) + "/" + UnityWebRequest.EscapeURL(platformName);
		return url;
	}

	private string platformName;
	private GameObject canvasObj;

	/// <summary>
	/// Duplicates return before touching the caching setting or platform name.
	/// </summary>
	void Awake() {
		if(!inst) {
			inst = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
			return;
		}

		Caching.compressionEnabled = true;

		// Hard-coded, so every URL and the streaming-assets path use the Android folder.
		platformName = "Android";
	}

	void Start() {
		LoadBundle();
	}

	private void LoadBundle() {
		switch(loadType) {
		case LoadType.directLocalAssets:
			LoadLocally();
			break;
		case LoadType.cloudStorage:
			// A stored version above 0 is requested again; passing the same version lets Unity's
			// bundle cache serve it without a new download.
			int localVersion = PlayerPrefs.GetInt(lastSuccessfulBundleVersionKey, 0);
			if(localVersion > 0) {
				logging.Log("[CROSSPROMO] Loading from Cloud storage.");
				StartCoroutine(LoadCloudStorage(FullURL(), localVersion));
			}
			else {
				logging.Log("[CROSSPROMO] Loading default bundle.");
				LoadDefaultBundle();
			}
			// Removing before adding keeps a single subscription if LoadBundle runs more than
			// once.
			RemoteSettings.Updated -= SetVersionRemoteSetting;
			RemoteSettings.Updated += SetVersionRemoteSetting;
			break;
		case LoadType.directLocalStreamingAssets:
			// This mode only reacts to the enable flags; a remote version change never triggers a
			// download here.
			RemoteSettings.Updated -= SetEnabledRemoteSettings;
			RemoteSettings.Updated += SetEnabledRemoteSettings;
			LoadDefaultBundle();
			break;
		// The default bundle shows first; a later remote version may replace it with one from the
		// network URL.
		case LoadType.localNetwork:
			LoadDefaultBundle();
			RemoteSettings.Updated -= SetVersionRemoteSetting;
			RemoteSettings.Updated += SetVersionRemoteSetting;
			break;
		}
	}
	private void LoadLocally() {            //Load Local
		// Project-relative path, so this only resolves when running inside the editor project.
		string bundleAtPath = "Assets/AssetBundles/Editor/" + directLocalAssetsURL;
		AssetBundle bundle = AssetBundle.LoadFromFile(bundleAtPath);
		if(bundle == null) {
			UnityEngine.Debug.LogError("[CROSSPROMO] Missing bundleAtPath: " + bundleAtPath);
			return;
		}

		SetLocalBundle(bundle);
	}

	/// <summary>
	/// Loads through Unity's versioned cache: a matching cached version is reused, otherwise the
	/// bundle is downloaded and cached.
	/// </summary>
	IEnumerator LoadCloudStorage(string _URL, int _version) {		// LoadFromCacheOrDownload
		yield return new WaitForSeconds(2); //artificial loading to show it data has loaded
		// A CRC of 0 skips checksum validation of the downloaded bundle.
		using(UnityWebRequest request = UnityWebRequest.GetAssetBundle(_URL, (uint)_version, 0)) {
			isBusyUpdatingAssetBundle = true;
			yield return request.SendWebRequest();
			// On failure currentBundle is left untouched, so whatever bundle was set before stays
			// in use.
			if(request.error != null || request.isDone == false) {
				UnityEngine.Debug.LogWarning("[CROSSPROMO] Asset Bundle couldn't be downloaded: " + request.error + " URL Loaded: " + _URL + " - Setting cached If possible.");
			}
			else {
				string logUI = "[CROSSPROMO] Download complete from URL [" + _URL + "]";

				// Get the downloaded asset bundle
				AssetBundle assetsBundle = ((DownloadHandlerAssetBundle)request.downloadHandler).assetBundle;
				if(assetsBundle != null) {
					logging.Log(logUI);

					SetLocalBundle(assetsBundle);
					// Recorded only after the bundle is set, so the next launch asks for this same
					// version.
					PlayerPrefs.SetInt(lastSuccessfulBundleVersionKey, _version);
				}
				else {
					UnityEngine.Debug.LogError("[CROSSPROMO] Couldn't retrieve Asset from bundle");
				}
			}
			isBusyUpdatingAssetBundle = false;
		}
	}

	/// <summary>
	/// If a bundle is already set it only re-raises the event, so a remote version of 0 does not
	/// replace a downloaded bundle with the default.
	/// </summary>
	void LoadDefaultBundle() { //load in from asset folder, this is the default behaviour so we have something to show!
		if(IsBundleLoaded()) {
			if(localBundleSetEvent != null) {
				localBundleSetEvent();
			}
			return;
		}
		// With defaults this resolves to streamingAssetsPath/Android/crosspromo.
		string bundlePath = Path.Combine(Application.streamingAssetsPath, platformName);
		bundlePath = Path.Combine(bundlePath, bundleName);
		AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);
		if(bundle != null) {
			logging.Log("[CROSSPROMO] Loaded default bundle from '" + bundlePath + "', setting local bundle now.");
			SetLocalBundle(bundle);
		}
		else {
			logging.LogError("[CROSSPROMO] Missing Default Bundle At Path: " + bundlePath);
		}
	}

	void SetEnabledRemoteSettings() {
		// We can disable the bundle via remote setting
		crossPromoEnabled = RemoteSettings.GetBool("CrossPromoEnabled", true);
		// The panel flag is true only when remotely enabled and NoAdsPurchased has not stored 1;
		// it is saved as 1 or 0.
		crossPromoPanel = (bool)RemoteSettings.GetBool("CrossPromoPanel", false) && PlayerPrefs.GetInt("CrossPromoNoAdsPurchased", 0) == 0;
		PlayerPrefs.SetInt("CrossPromoPanel", crossPromoPanel ? 1 : 0);
		PlayerPrefs.Save();
	}
	void SetVersionRemoteSetting() {
		// called if remote setting changes CrossPromoBundleVersion
		remoteVersion = RemoteSettings.GetInt("CrossPromoBundleVersion");
		SetEnabledRemoteSettings();
		logging.Log("[CROSSPROMO] Remote Settings updated, crossPromoEnabled = '" +crossPromoEnabled+"', remoteVersion = '"+remoteVersion);
		// When disabled nothing is loaded or downloaded; the current bundle remains set.
		if(!crossPromoEnabled) {
			return;
		}
		if(remoteVersion == 0) { // use local
			LoadDefaultBundle();
		}
		else {
			StartCoroutine(LoadCloudStorage(FullURL(), remoteVersion));
		}
	}

	/// <summary>
	/// Logs a warning as a side effect whenever no bundle is set.
	/// </summary>
	public bool IsBundleLoaded() {
		if(currentBundle != null) {
			return true;
		}
		UnityEngine.Debug.LogWarning("No Cross Promo Bundle Cached or Downloaded: Ignoring");
		return false;
	}

	public bool IsCrossPromoEnabled() {
		return crossPromoEnabled;
	}

	public bool CanShowPopups() {
		logging.Log("[CROSSPROMO] CanShowPopups(): currentBundle = " + currentBundle + ", crossPromoEnabled = " + crossPromoEnabled + ", isBusyUpdatingAssetBundle = '" + isBusyUpdatingAssetBundle + "'");
		return currentBundle != null && crossPromoEnabled && !isBusyUpdatingAssetBundle;
	}

	[ContextMenu("Clear Bundle Cache")]
	void ClearBundleCache() {
		// Storing -1 makes the next LoadBundle take the default-bundle branch, since only positive
		// versions are downloaded.
		if(Caching.ClearCache()) {
			PlayerPrefs.SetInt(lastSuccessfulBundleVersionKey, -1);
		}
	}

	void SetLocalBundle(AssetBundle _bundle) {
		// Passing the bundle already set does nothing, so the event and video download are not
		// repeated.
		if(currentBundle != _bundle) {
			if(currentBundle != null) {
				// Unload(true) also destroys assets already loaded from the old bundle, which is
				// why the old popup is destroyed next.
				currentBundle.Unload(true);
			}
			currentBundle = _bundle;

			if(generateCrossPromoGameObjects) {
				//this is important if we are using a different prefab version, we have to instantiate the new prefab
				if(CrossPromoPopUp.instance != null) {
					Destroy(CrossPromoPopUp.instance.gameObject);
					CrossPromoPopUp.instance = null;
				}

				//Setup the canvas/panel before hand if user wants to load it
				if(canvasObj == null) {
					// An assigned prefab field takes priority over the named asset in the bundle.
					GameObject canvasPrefabFromBundle = (canvasPrefab != null) ? canvasPrefab : currentBundle.LoadAsset<GameObject>("CrossPromoCanvas");

					canvasObj = Instantiate(canvasPrefabFromBundle);
					canvasObj.AddComponent<CrossPromoiPhoneXAdjustment>();
                    DontDestroyOnLoad(canvasObj);
				}

				GameObject panelToLoad = (panelPrefab != null) ? panelPrefab : currentBundle.LoadAsset<GameObject>("PNL_CrossPromo");
				Instantiate(panelToLoad , canvasObj.transform);
			}
			if(localBundleSetEvent != null)
				localBundleSetEvent();
            PromoDataObject promoData = currentBundle.LoadAsset<PromoDataObject>("PromoData");
            // UpdateBundleInfo runs only after every listed video has been tried.
            StartCoroutine(GetVideos(promoData, () => { UpdateBundleInfo(promoData); }));
		}
	}

	private void UpdateBundleInfo(PromoDataObject promoData) {
		if(CrossPromoPopUp.instance != null) {
            CrossPromoPopUp.instance.UpdateBundleInfo( promoData );
		}
	}
    private bool gettingVideos = false;
    /// <summary>
    /// Downloads one clip at a time; entries with no clip name are skipped and failed downloads are
    /// logged, and onComplete is still called at the end.
    /// </summary>
    public IEnumerator GetVideos(PromoDataObject promoData, System.Action onComplete) {
        for (int i = 0; i < promoData.adInfo.objects.Count; i++) {
            string fileName = promoData.adInfo.objects[i].videoClipName;
            if (string.IsNullOrEmpty(fileName))
                continue;
            gettingVideos = true;
            using (WWW www = new WWW(VideoURL(fileName))) {
                yield return www;
                if ((www.error != null) || (www.isDone == false)) {
                    UnityEngine.Debug.LogWarning("[CROSSPROMO] Video '"+fileName+"' couldn't be downloaded: " + www.error + " URL Loaded: " + www.url);
                }
                else {
                    logging.Log("Successfully Downloaded File: '" + fileName + "' saving now...");
                    if (SaveVideo(fileName, www.bytes)) // success
                    {
                        logging.Log("Success Saving: '" + fileName + "' updating promoData now");
                    }
                    else {
                        UnityEngine.Debug.LogError("'" + fileName + "' - Failed to Save To File, So KEEPING FILENAME! ");
                    }
                }
            }
        }

        logging.Log("GETVIDEOS END ALL VIDEOS FOUND");
        gettingVideos = false;
        onComplete();

        yield return 0;
    }

    /// <summary>
    /// FileMode.Create overwrites an existing file; any exception is logged and reported as false.
    /// </summary>
    public bool SaveVideo(string fileName, byte[] byteArray) {
        try {
            using (FileStream fs = new FileStream(VideoFileLocation(fileName) , FileMode.Create, FileAccess.Write)) {
                fs.Write(byteArray, 0, byteArray.Length);
            }
            return true;
        }
        catch(System.Exception e) {
            UnityEngine.Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Once stored, SetEnabledRemoteSettings computes the panel flag as false.
    /// </summary>
    public static void NoAdsPurchased() {
		PlayerPrefs.SetInt("CrossPromoNoAdsPurchased", 1);
		PlayerPrefs.Save(); // for safety
	}
}
