/*
 * Runs the in-game tournament screens against a remote REST service. Each time the component is
 * enabled it does one of two things: it registers or authenticates the device, or it submits the
 * score from a game that has just finished. Device identity is a key pair kept in PlayerPrefs.
 * Registration trades the encrypted public key for a token, and authentication trades that token
 * for a session id, which later requests send as a header. Every call goes through the
 * DuelsRequest coroutine, which counts pending requests to drive the busy popup. After
 * authentication it lists live tournaments and checks recently played matches for results and
 * prizes. Entering a match leaves this panel for gameplay with the static startState set to
 * SubmitScore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Three members are static: startState, highestScore and lastTournamentEntered. They keep their
/// values while this panel is disabled during gameplay, and GameHasFinished can update the score
/// with no reference to the instance.
/// </summary>
public class DuelsManager : MonoBehaviour {

	#region PROPERTIES
	// CONFIG ////////////////////////////////////////////////////////

	private const string playerPrefsWelcomeAccepted = "DuelsWelcomeAccepted";
	private const string playerPrefsKey_publicKey = "EncryptedPublicKey";
	private const string playerPrefsKey_matchesRecentlyPlayed = "MatchesAndTournamentsRecentlyPlayed";
	private const string playerPrefsKey_privateKey = "EncryptedPrivateKey";
	private const string playerPrefsKey_encryptedDeviceAppToken = "DeviceAppTokenKey";
	private const string playerPrefsKey_playerName = "DuelsPlayerName";
	/// <summary>
	/// Every endpoint path in this class is appended to this base, e.g. baseUrl + "/players/auth".
	/// </summary>
	private const string baseUrl = "https://api.amazonpinata.com/v1";

	/// <summary>
	/// The getter reads RemoteSettings on every access, so a remote refresh changes the key used by
	/// the next request. An unset key reads as an empty string, which RegisterDevice checks before
	/// encrypting.
	/// </summary>
	private static string gamePublicKey { get { return RemoteSettings.GetString("DuelsGamePublicKey"); } }
	private static string gameApiKey { get { return RemoteSettings.GetString("DuelsGameApiKey"); } }
	/// <summary>
	/// IsEventsVersionSupported compares this with GameManager.eventsVersion. A remote version of 3
	/// or lower connects normally; 4 shows the update popup instead.
	/// </summary>
	private const int remoteSettingsVersionSupported = 3;

	/// <summary>
	/// When false, DebugLog and the console echo in AddToLog print nothing.
	/// </summary>
	private static bool debugLogging = false;
	/// <summary>
	/// When true, RefreshPlayerAttributes adds a "debug" attribute to tournament queries and match
	/// entries.
	/// </summary>
	private static bool isDebugPlayer = false;

	[Header("Hierarchy + Common")]
	[SerializeField] private GameObject busyPopup;

	[Header("Connecting")]
	[SerializeField] private GameObject welcomeScreen;
	/// <summary>
	/// WelcomeScreenAccepted saves this text as the player name, and every AuthenticateDevice call
	/// then sends it.
	/// </summary>
	[SerializeField] private Text registerPlayerNameLabel;

	[Header("Tournament Browser")]
	[SerializeField] private GameObject browseTournamentsScreen;
	[SerializeField] private GameObject noTournamentsMessage;
	/// <summary>
	/// Rows instantiated under this parent are named with "(Clone)". Only those are destroyed on
	/// refresh, so any static children placed here in the scene survive.
	/// </summary>
	[SerializeField] private Transform tournamentListParent;
	[SerializeField] private GameObject tournamentListItemPrefab;

	[Header("Recent Tournaments")]
	[SerializeField] private RecentTournamentPopup recentTournamentPopup;

	[Header("Tournament Details")]
	[SerializeField] private TournamentDetails tournamentDetails;

	[Header("Leaderboard")]
	[SerializeField] private GameObject leaderboardScreen;
	[SerializeField] private Text leaderboardEventTitleLabel;
	[SerializeField] private Transform leaderboardListParent;
	[SerializeField] private GameObject leaderboardListItemPrefab;
	/// <summary>
	/// Holds the rows from the second leaderboard request, which PopulateLeaderboardItem always
	/// marks as the current player.
	/// </summary>
	[SerializeField] private Transform yourScoreListItemParent;

	[Header("Gameplay")]
	[SerializeField] private GameObject placeholderGameScreen;
	/// <summary>
	/// PlaceholderGameFinishPressed parses this text as an int score; non-numeric text throws.
	/// </summary>
	[SerializeField] private Text placeholderScoreLabel;

	[Header("Featured Event Specific")]
	public GameObject[] enableWhenFeaturedEvent;
	public GameObject[] enableWhenNotFeaturedEvent;
	public GameObject featuredPrizePrefab;
	/// <summary>
	/// GetFeaturedPrizeInfo searches these entries in order, and the first entry that matches wins.
	/// </summary>
	public FeaturedPrizeInfo[] featuredPrizesInfo;

	/// <summary>
	/// Static, so a value set just before gameplay disables the panel is still present when
	/// OnEnable runs again.
	/// </summary>
	public static StartStates startState;

	/// <summary>
	/// Filled once from SystemInfo.deviceUniqueIdentifier in Awake and sent as advertisingId in
	/// both registration and authentication.
	/// </summary>
	private string deviceUniqueId;
	/// <summary>
	/// Set by every authentication response, even a failed one. GET and PUT requests always send it
	/// as the session-id header, and POST requests send it when asked.
	/// </summary>
	private string currentSessionId;
	/// <summary>
	/// Holds the last tournament list. It is null when the server returns none, which also switches
	/// off the end-date scan in Update.
	/// </summary>
	private GetTournamentListResponse_Tournament[] tournaments;
	/// <summary>
	/// Best score for the current match. Awake resets it to 0, as does selecting a tournament with
	/// no stored match. A previously played match seeds it from the server, GameHasFinished raises
	/// it, and SubmitGameScore sends it.
	/// </summary>
	private static int highestScore;
	/// <summary>
	/// Counts DuelsRequest coroutines between start and completion. ResetUI forces it to 0, and
	/// DuelsRequest clamps it at 0 when those older requests finish.
	/// </summary>
	private int activeWebRequests;
	/// <summary>
	/// Time.time after which Update may scan tournament end dates again. ResetUI sets it to 0 so
	/// the next eligible frame scans at once.
	/// </summary>
	private float tournamentEndCheckTime;
	/// <summary>
	/// Unix epoch in UTC. DateToLong and LongToDate measure the server's millisecond timestamps
	/// from it.
	/// </summary>
	private static readonly DateTime first1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	[Header("Admin - Hierarchy")]
	[SerializeField] private GameObject adminHierarchy;
	[SerializeField] private Text adminConsoleText;

	[Header("Admin - Add Prizes")]
	[SerializeField] private AddPrizeListRequest prizesToAdd;

	[Header("Admin - Add Requirements")]
	[SerializeField] private RequirementListType_GPS[] requirementsGPS;
	[SerializeField] private RequirementListType_Range[] requirementsRange;
	[SerializeField] private RequirementListType_Regex[] requirementsRegex;
	[SerializeField] private RequirementListType_Value[] requirementsValue;

	[Header("Admin - Add Tournament")]
	public AddTournamentRequest[] tournamentsToAdd;

	/// <summary>
	/// Row limit used by the parameterless ViewLeaderboard (default 25).
	/// </summary>
	[SerializeField] private int leaderboardItemsToShow = 25;
	public string featuredTournamentImageName = "DuelsEventImage_Default";
	/// <summary>
	/// StartGameplay applies this character to featured events only; an empty string keeps the
	/// minigame's own character.
	/// </summary>
	public string featuredCharacterOverride = "character_ppchallenge";

	/// <summary>
	/// One cache for two kinds of key: image URLs from GetImageFromURL and resource names from
	/// GetImageByName. Nothing in this class removes entries.
	/// </summary>
	private Dictionary<string, Texture> cachedImages = new Dictionary<string, Texture>();
	/// <summary>
	/// The tournament and match the screens currently act on. matchId stays null until a stored
	/// match is found or a tournament entry returns one. TournamentSelected edits this object in
	/// place; other paths replace it.
	/// </summary>
	private MatchInfo currentMatch = new MatchInfo(null, null);
	/// <summary>
	/// In-memory copy of the PlayerPrefs list. It is reloaded on every OnEnable and saved after
	/// every add or remove.
	/// </summary>
	private List<MatchInfo> matchesRecentlyPlayed = new List<MatchInfo>();
	/// <summary>
	/// RefreshPlayerAttributes clears and rebuilds this dictionary each call; its JSON form is what
	/// requests send.
	/// </summary>
	private Dictionary<string, string> playerAttributes = new Dictionary<string, string>();
	/// <summary>
	/// Maps an awarded prize id to the Time.time before which its popup is not shown again. It
	/// lives only in memory, so a restart clears every window.
	/// </summary>
	private Dictionary<string, float> awardedPrizeClaimTimes = new Dictionary<string, float>();
	/// <summary>
	/// All entries are lowercase because IsFeaturedTournament lowercases the title before matching.
	/// A title containing any entry is pinned to the top of the list.
	/// </summary>
	private readonly string[] realWorldTournamentSubstrings = new string[] { "power practical", "mobile masters", "real", "voucher", "featured", "special", "amazon" };
	/// <summary>
	/// IsRealWorldPrize tests each entry against the lowercased prize title and description. A hit
	/// sends claiming through the server's claim endpoint instead of in-game currency.
	/// </summary>
	private readonly string[] realWorldPrizeSubstrings = new string[] { "popsocket", "echo", "fire", "real", "amazon", "voucher" };

	/// <summary>
	/// Maximum number of lines AddToLog keeps; older lines are dropped first.
	/// </summary>
	[SerializeField] private int adminConsoleTextLines = 32;

	[Header("Admin - Close Tournament")]
	[SerializeField] private string tournamentIdToClose = string.Empty;

	/// <summary>
	/// consoleLines and consoleSb are reused buffers for the admin console text, rebuilt in full on
	/// every AddToLog call.
	/// </summary>
	private List<string> consoleLines = new List<string>();
	private StringBuilder consoleSb = new StringBuilder();

	/// <summary>
	/// Set by TournamentSelected and read by PopulateLeaderboard for the title. Static with a
	/// private setter, so other classes can read the last tournament chosen.
	/// </summary>
	public static GetTournamentListResponse_Tournament lastTournamentEntered { get; private set; }
	#endregion		// PROPERTIES


	#region KEYS AND PREFS

	/// <summary>
	/// Every diagnostic in this class goes through here, so turning debugLogging off silences all
	/// of them. Warnings and errors use Debug directly and still print.
	/// </summary>
	private static void DebugLog(object message) {
		if (debugLogging)
			Debug.Log(message);
	}

	/// <summary>
	/// Creates a new pair and stores both halves together, so the public and private halves in
	/// PlayerPrefs always come from the same generation. The first read of either key property on a
	/// fresh install triggers it.
	/// </summary>
	private static void GeneratePublicAndPrivateKey() {
		DUELSEncryption.KeyPair keyPair = DUELSEncryption.KeyPair.Generate(1024);
		PlayerPrefs.SetString(playerPrefsKey_publicKey, keyPair.Public);
		PlayerPrefs.SetString(playerPrefsKey_privateKey, keyPair.Private);
		DebugLog("Generated + stored public key: " + keyPair.Public + "\nGenerated + stored private key.");
	}

	/// <summary>
	/// Lazy getter: the first read on a device without a stored public key generates and saves both
	/// keys.
	/// </summary>
	private static string publicKey {
		get {
			if (!PlayerPrefs.HasKey(playerPrefsKey_publicKey))
				GeneratePublicAndPrivateKey();
			string key = PlayerPrefs.GetString(playerPrefsKey_publicKey);
			DebugLog("Public key is: " + key);
			return key;
		}
	}

	/// <summary>
	/// Also generates the pair when the private half is missing. Reading it here before any
	/// public-key read still yields a matched pair.
	/// </summary>
	private static string privateKey {
		get {
			if (!PlayerPrefs.HasKey(playerPrefsKey_privateKey))
				GeneratePublicAndPrivateKey();
			string key = PlayerPrefs.GetString(playerPrefsKey_privateKey);
			DebugLog("Private key loaded.");
			return key;
		}
	}

	/// <summary>
	/// The device token as stored after registration, re-encrypted with the game public key. It
	/// reads as an empty string before the first successful registration and is sent unchanged as
	/// encryptedPayload during authentication.
	/// </summary>
	private static string encryptedDeviceAppToken {
		get { return PlayerPrefs.GetString(playerPrefsKey_encryptedDeviceAppToken); }
		set { PlayerPrefs.SetString(playerPrefsKey_encryptedDeviceAppToken, value); }
	}

	/// <summary>
	/// Stored as 0 or 1. It becomes true only after a successful registration. Setting it false
	/// makes the next RegisterOrActivate show the welcome screen and register again.
	/// </summary>
	private static bool welcomeAccepted {
		get { return PlayerPrefs.GetInt(playerPrefsWelcomeAccepted, 0) != 0; }
		set { PlayerPrefs.SetInt(playerPrefsWelcomeAccepted, value ? 1 : 0); }
	}

	#endregion		// KEYS AND PREFS


	#region DEFAULT METHODS

	/// <summary>
	/// Awake runs before the first OnEnable, so the first opening of this component always takes
	/// the register-or-authenticate path with a zero score.
	/// </summary>
	void Awake() {
		highestScore = 0;
		startState = StartStates.RegOrAuth;
		if (string.IsNullOrEmpty(deviceUniqueId))
			deviceUniqueId = SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// The game returns here after gameplay with startState set to SubmitScore. The score is sent
	/// once and the state goes back to RegOrAuth. startState is static, so it persists while this
	/// screen is disabled during gameplay. Any other opening starts the register-or-authenticate path.
	/// </summary>
	void OnEnable() {
		// Loaded before either branch runs, so score submission and the recent-match checks both
		// see the stored list.
		LoadMatchesRecentlyPlayed();
		ResetUI(true);
		if (startState == StartStates.SubmitScore) {
			SubmitGameScore();
			// The state is reset as soon as the PUT has started, not when it returns; the
			// submission callback relies only on currentMatch.
			startState = StartStates.RegOrAuth;
		} else
			RegisterOrActivate();
	}

	/// <summary>
	/// Detects a listed tournament passing its end date while the player browses. The scan runs
	/// only while the browser or details screen is visible and the results popup is not. For each
	/// ended tournament it resets the UI and refetches both the list and the recent-match results.
	/// </summary>
	void Update() {
		if (tournaments != null && Time.time > tournamentEndCheckTime) {
			if (browseTournamentsScreen.activeInHierarchy || tournamentDetails.gameObject.activeInHierarchy) {
				if (!recentTournamentPopup.gameObject.activeInHierarchy) {
					for (int i = 0; i < tournaments.Length; i++) {
						// A negative TotalSeconds means the end date has passed. For example,
						// dateEnd one second in the past gives about -1.
						if (tournaments[i].GetEndDate().Subtract(DateTime.UtcNow).TotalSeconds < 0d) {
							ResetUI(false);
							GetTournaments(TournamentFilterBys.live, Periods.all);
							CheckForRecentTournaments();
						}
					}
					// Limits scans to one per second. While the screens are hidden this time is
					// not advanced, so the first visible frame scans immediately.
					tournamentEndCheckTime = Time.time + 1f;
				}
			}
		}
	}

	/// <summary>
	/// Hides every Duels screen and the busy popup. It also zeroes the request counter; requests
	/// still in flight keep running and later decrement a counter that is clamped at zero.
	/// </summary>
	private void ResetUI(bool _performStartState = true) {
		busyPopup.SetActive(false);
		activeWebRequests = 0;
		welcomeScreen.SetActive(false);
		browseTournamentsScreen.SetActive(false);
		recentTournamentPopup.gameObject.SetActive(false);
		tournamentDetails.gameObject.SetActive(false);
		leaderboardScreen.gameObject.SetActive(false);
		placeholderGameScreen.SetActive(false);
		tournamentEndCheckTime = 0f;

		// Only a normal opening (_performStartState true, state RegOrAuth) removes the admin
		// objects. The reset done from Update passes false and leaves them.
		if (_performStartState && startState == StartStates.RegOrAuth && adminHierarchy != null) {
			Destroy(adminHierarchy);
			adminHierarchy = null;
		}
	}

	#endregion		// DEFAULT METHODS


	#region HELPERS

	/// <summary>
	/// Milliseconds since the epoch, truncated toward zero; e.g. 1970-01-01 00:00:01.5 UTC gives
	/// 1500. DateTime.Subtract ignores Kind, so the argument should already be UTC.
	/// </summary>
	public static long DateToLong(DateTime _dateTime) {
		return (long)_dateTime.Subtract(first1970).TotalMilliseconds;
	}

	/// <summary>
	/// Inverse of DateToLong; e.g. 86400000 gives 1970-01-02 00:00:00. The result keeps first1970's
	/// Utc kind, so comparing it with DateTime.UtcNow is consistent.
	/// </summary>
	public static DateTime LongToDate(long _long) {
		return first1970.Add(TimeSpan.FromMilliseconds(_long));
	}

	/// <summary>
	/// Counts down to _endDate from UtcNow. For example, 1 day, 2 h, 3 min and 4 s left gives "1d /
	/// 02:03:04". After the end every non-zero part turns negative: 90 s past gives "0d /
	/// 00:-01:-30".
	/// </summary>
	public static string FormatTimeLeft(DateTime _endDate) {
		TimeSpan timeLeft = _endDate.Subtract(DateTime.UtcNow);
		return string.Format("{0}d / {1:00}:{2:00}:{3:00}", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
	}

	/// <summary>
	/// The Animator's "Inactive" bool mirrors the interactable flag so animated buttons show their
	/// disabled look. Buttons without an Animator only get the interactable change.
	/// </summary>
	public static void SetAnimatedButtonState(Button _button, bool _interactable) {
		_button.interactable = _interactable;
		Animator animator = _button.GetComponent<Animator>();
		if (animator != null)
			animator.SetBool("Inactive", !_interactable);
	}

	#endregion		// HELPERS


	#region WEB REQUESTS

	/// <summary>
	/// Shared coroutine for every service call. It counts the request and shows the busy popup,
	/// builds the request with headers and an optional JSON body, waits for it, then updates the
	/// counter. A network error shows the error popup, which closes Duels, and calls neither
	/// callback. Any other result, including HTTP error statuses, goes to _successCallback with the
	/// status code and body, so callers must check the code. _failureCallback only runs when
	/// building the request throws.
	/// </summary>
	private IEnumerator DuelsRequest(WebRequestTypes _requestType, string _url, string _parameters, string _apiKey, bool _includeSessionId, Action<long, string> _successCallback, Action<long, string> _failureCallback) {
		activeWebRequests++;
		if (!busyPopup.activeSelf)
			busyPopup.SetActive(true);

		UnityWebRequest webRequest = null;
		try {
			switch (_requestType) {
			case WebRequestTypes.GET:
				webRequest = UnityWebRequest.Get(_url);
				break;
			case WebRequestTypes.POST:
				// Post is given an empty form; the raw JSON handler set further down replaces its
				// body.
				webRequest = UnityWebRequest.Post(_url, new Dictionary<string, string>());
				break;
			case WebRequestTypes.PUT:
				webRequest = UnityWebRequest.Put(_url, _parameters);
				break;
			default:
				throw new UnityException("Unhandled Web Request type: " + _requestType);
			}

			// Turns off chunked encoding so the body is sent with a known length.
			webRequest.chunkedTransfer = false;
			if (_parameters != null)
				webRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(_parameters));
			if (_includeSessionId)
				webRequest.SetRequestHeader("session-id", currentSessionId);
			webRequest.SetRequestHeader("x-api-key", _apiKey);
			webRequest.SetRequestHeader("content-type", "application/json");
		} catch (Exception e) {
			Debug.LogException(e);
			if (_failureCallback != null)
				_failureCallback(webRequest != null ? webRequest.responseCode : 0L, e.Message);
		}

		if (webRequest == null)
			throw new UnityException("Could not send request '" + _url + "' / '" + _parameters + "'");

		string requestLog = "Sending web request, url = '" + webRequest.url + "'\nmethod = '" + webRequest.method + "'";
		// Header values are masked in the log, which only shows whether each one is set.
		requestLog += "\nHeader 'session-id' = '" + (string.IsNullOrEmpty(webRequest.GetRequestHeader("session-id")) ? "" : "<hidden>") + "'";
		requestLog += "\nHeader 'x-api-key' = '" + (string.IsNullOrEmpty(webRequest.GetRequestHeader("x-api-key")) ? "" : "<hidden>") + "'";
		requestLog += "\nHeader 'content-type' = '" + webRequest.GetRequestHeader("content-type") + "'";
		if (_parameters != null)
			requestLog += "\nParams = '" + _parameters + "'";
		DebugLog(requestLog);

		yield return webRequest.SendWebRequest();

		DebugLog("webRequest complete, response code = " + webRequest.responseCode);
		// The popup stays up until the last pending request finishes. For example,
		// ViewLeaderboard's two GETs keep it visible until both have returned.
		activeWebRequests--;
		if (activeWebRequests <= 0) {
			activeWebRequests = 0;
			busyPopup.SetActive(false);
		}

		if (webRequest.isNetworkError) {
			Debug.LogError(webRequest.error);
			ShowError("NETWORK ERROR", "Unable to reach network");
		} else {
			// The body is decoded as UTF-8 and handed over with the status code; each caller
			// parses it with JsonUtility into its own response class.
			string responseText = Encoding.UTF8.GetString(webRequest.downloadHandler.data);
			_successCallback(webRequest.responseCode, responseText);
		}

		// Releases the request's native resources; the callback has already consumed the body text
		// by this point.
		webRequest.Dispose();
	}

	/// <summary>
	/// GETs always send the session id and never have a body.
	/// </summary>
	private void DuelsGetRequest(string _url, string _apiKey, Action<long, string> _successCallback, Action<long, string> _failureCallback) {
		StartCoroutine(DuelsRequest(WebRequestTypes.GET, _url, null, _apiKey, true, _successCallback, _failureCallback));
	}

	/// <summary>
	/// The caller decides about the session header because registration and authentication run
	/// before any session exists.
	/// </summary>
	private void DuelsPostRequest(string _url, string _parameters, string _apiKey, bool _includeSessionId, Action<long, string> _successCallback, Action<long, string> _failureCallback) {
		StartCoroutine(DuelsRequest(WebRequestTypes.POST, _url, _parameters, _apiKey, _includeSessionId, _successCallback, _failureCallback));
	}

	/// <summary>
	/// PUT is used only for score submission and always sends the session id.
	/// </summary>
	private void DuelsPutRequest(string _url, string _parameters, string _apiKey, Action<long, string> _successCallback, Action<long, string> _failureCallback) {
		StartCoroutine(DuelsRequest(WebRequestTypes.PUT, _url, _parameters, _apiKey, true, _successCallback, _failureCallback));
	}

	#endregion		// WEB REQUESTS


	#region IMAGES

	/// <summary>
	/// A cached texture is applied immediately. Otherwise a download starts and applies the texture
	/// when it completes, so the image stays as it was until then.
	/// </summary>
	public void GetImageFromURL(RawImage _rawImage, string _url) {
		if (cachedImages.ContainsKey(_url))
			_rawImage.texture = cachedImages[_url];
		else
			StartCoroutine(DownloadAndSetSprite(_rawImage, _url));
	}

	/// <summary>
	/// When two downloads of the same URL overlap, the first to finish stores its texture and the
	/// second reuses it. The ContainsKey check prevents a duplicate-key exception in that case.
	/// </summary>
	private IEnumerator DownloadAndSetSprite(RawImage _rawImage, string _url) {
		WWW download = new WWW(_url);
		yield return download;

		if (!cachedImages.ContainsKey(_url))
			cachedImages.Add(_url, download.texture);
		_rawImage.texture = cachedImages[_url];
	}

	/// <summary>
	/// Loads from the Resources folder "DuelsSprites/&lt;name&gt;" and caches the sprite's texture
	/// under the plain name. A missing resource logs an error and leaves the RawImage unchanged.
	/// </summary>
	public void GetImageByName(RawImage _rawImage, string _name) {
		DebugLog("Getting sprite by name '" + _name + "' (cachedImages current contains '" + cachedImages.Keys.Count + "' keys)...");

		if (!cachedImages.ContainsKey(_name)) {
			Sprite sprite = Resources.Load<Sprite>("DuelsSprites/" + _name);
			if (sprite == null) {
				Debug.LogError("Could not load sprite named '" + _name + "' from Resources");
				return;
			}
			DebugLog("...got sprite, texture '" + sprite.texture + "', setting texture on rawImage '" + _rawImage.gameObject.name + "'");
			// Sprite.texture is the whole source texture the sprite lives on, not a cropped copy.
			cachedImages.Add(_name, sprite.texture);
		} else {
			Texture texture = cachedImages[_name];
			DebugLog("cachedImages contains '" + _name + "', using texture '" + texture.name + "' with dimensions '" + texture.width + "x" + texture.height + "'");
		}

		_rawImage.texture = cachedImages[_name];
	}

	#endregion		// IMAGES


	#region DUELS CONNECTION AND VERIFICATION

	/// <summary>
	/// Runs the version gate first, so an outdated build never reaches registration. After that, a
	/// device that has not accepted the welcome sees the welcome screen, and the accept button
	/// leads to RegisterDevice. Otherwise it authenticates straight away.
	/// </summary>
	private void RegisterOrActivate() {
		int remoteVersion;
		if (!IsEventsVersionSupported(out remoteVersion)) {
			DebugLog("Need app update! Events version = '" + remoteSettingsVersionSupported + "', Remote Settings version = '" + remoteVersion + "'");
			ShowUpdateRequiredMessage();
			return;
		}

		if (!welcomeAccepted) {
			DebugLog("First time, showing welcome screen.");
			welcomeScreen.SetActive(true);
		} else {
			DebugLog("Already registered, authenticating...");
			AuthenticateDevice();
		}
	}

	/// <summary>
	/// The name is stored before registration starts, so the AuthenticateDevice call made on
	/// success already sends it.
	/// </summary>
	public void WelcomeScreenAccepted() {
		PlayerPrefs.SetString(playerPrefsKey_playerName, registerPlayerNameLabel.text);
		RegisterDevice();
	}

	private void RegisterDevice() {
		// Without the game public key setting nothing can be sent: the screen fails as a failed call does.
		if (string.IsNullOrEmpty(gamePublicKey)) {
			ShowError("NETWORK ERROR", "No game public key");
			return;
		}
		// This device's public key is encrypted with the game's public key and sent as the
		// registration payload.
		string encryptedPublicKey = DUELSEncryption.Crypto.Encrypt(gamePublicKey, publicKey);
		DebugLog("Player not yet registered with this device, registering now using encrypted public key: " + encryptedPublicKey);

		string url = baseUrl + "/players/register";
		// The body is built by string concatenation rather than through RegisterPlayerRequest.
		string parameters = "{\"advertisingId\":\"" + deviceUniqueId + "\",\"encryptedPayload\":\"" + encryptedPublicKey + "\"}";

		DebugLog("PERFORMING REGISTER POST...");
		// Passes false for the session header because registration happens before any session
		// exists.
		DuelsPostRequest(url, parameters, gameApiKey, false, (responseCode, text) => {
			DebugLog("...Register received json response: " + text);
			RegisterResponse response = JsonUtility.FromJson<RegisterResponse>(text);

			// Either an error status or a missing token counts as failure. The flag is cleared so
			// the next opening shows the welcome screen and registers again.
			if (responseCode >= 400L || string.IsNullOrEmpty(response.encryptedPlayerToken)) {
				ShowError("NETWORK ERROR", response.message);
				welcomeAccepted = false;
			} else {
				DebugLog("Decrypt encrypted player token '" + response.encryptedPlayerToken + "' with private key.");
				// The server token is decrypted with this device's private key, then re-encrypted
				// with the game public key. Only that re-encrypted form is stored, and it is sent
				// unchanged on every authentication.
				string deviceAppToken = DUELSEncryption.Crypto.Decrypt(privateKey, response.encryptedPlayerToken);
				DebugLog("deviceAppToken decrypted, encrypting this token with gamePublicKey");
				string encryptedToken = DUELSEncryption.Crypto.Encrypt(gamePublicKey, deviceAppToken);
				DebugLog("Saving encrypted encryptedDeviceAppToken for future use: " + encryptedToken);
				encryptedDeviceAppToken = encryptedToken;
				welcomeAccepted = true;
				AuthenticateDevice();
			}
		}, null);
	}

	/// <summary>
	/// Exchanges the stored token for a session. On success it loads the tournament list and checks
	/// recent matches; that is the only path to the browser on a normal opening. The build type and
	/// OS strings are fixed values sent on every platform.
	/// </summary>
	private void AuthenticateDevice() {
		welcomeScreen.SetActive(false);

		AuthPlayerRequest request = new AuthPlayerRequest {
			advertisingId = deviceUniqueId,
			appBuildType = "release",
			deviceOSType = "Android",
			encryptedPayload = encryptedDeviceAppToken,
			playerName = PlayerPrefs.GetString(playerPrefsKey_playerName)
		};

		string url = baseUrl + "/players/auth";
		string parameters = JsonUtility.ToJson(request);

		DuelsPostRequest(url, parameters, gameApiKey, false, (responseCode, text) => {
			AuthPlayerResponse response = JsonUtility.FromJson<AuthPlayerResponse>(text);
			// Overwritten even when authentication fails, so a failed attempt also clears any
			// older session id.
			currentSessionId = response.sessionId;

			if (string.IsNullOrEmpty(currentSessionId)) {
				DebugLog("Authentication error! responseCode = '" + responseCode + "', returned text = '" + text + "'");
				ShowError("NETWORK ERROR", response.message);
				// Only a 400 status with a missing device id or stored token forgets the
				// registration. Any other failure keeps it, so the next opening retries
				// authentication.
				if (responseCode == 400L) {
					if (string.IsNullOrEmpty(deviceUniqueId) || string.IsNullOrEmpty(encryptedDeviceAppToken))
						welcomeAccepted = false;
				}
			} else {
				DebugLog("Authentication complete, valid session received.");
				GetTournaments(TournamentFilterBys.live, Periods.all);
				CheckForRecentTournaments();
			}
		}, null);
	}

	/// <summary>
	/// Rebuilds the attribute dictionary and returns the same data as a JSON object for query
	/// strings and request bodies. For example, a saved highscore of 500 gives
	/// {"region":"&lt;region&gt;","skill":"intermediate"}. With isDebugPlayer set, a "debug":"1"
	/// pair is added.
	/// </summary>
	private string RefreshPlayerAttributes() {
		playerAttributes.Clear();
		playerAttributes.Add("region", RegionDetect.GetRegion());
		playerAttributes.Add("skill", GetPlayerSkill().ToString().ToLower());
		if (isDebugPlayer)
			playerAttributes.Add("debug", "1");

		string json = "{";
		json = json + "\"region\":\"" + playerAttributes["region"] + "\"";
		json = json + ",\"skill\":\"" + playerAttributes["skill"] + "\"";
		if (isDebugPlayer)
			json = json + ",\"debug\":\"" + playerAttributes["debug"] + "\"";
		json += "}";
		return json;
	}

	#endregion		// DUELS CONNECTION AND VERIFICATION


	#region DUELS EVENTS LIST

	/// <summary>
	/// Shows the browser at once with old rows cleared, then fills it when the response arrives.
	/// Enum names go into the query string as written, e.g. filterBy=live&amp;period=all, followed
	/// by the attribute JSON unchanged.
	/// </summary>
	private void GetTournaments(TournamentFilterBys _filter = TournamentFilterBys.live, Periods _period = Periods.all) {
		string attributes = RefreshPlayerAttributes();
		noTournamentsMessage.SetActive(false);
		browseTournamentsScreen.SetActive(true);
		tournamentListParent.gameObject.SetActive(true);

		// Destroy is deferred until the end of the frame, so childCount stays the same during this
		// loop and every clone is visited.
		for (int i = 0; i < tournamentListParent.childCount; i++) {
			GameObject child = tournamentListParent.GetChild(i).gameObject;
			if (child.name.Contains("(Clone)"))
				Destroy(child);
		}

		string url = baseUrl + "/tournaments?filterBy=" + _filter + "&period=" + _period + "&playerAttributes=" + attributes;
		DuelsGetRequest(url, gameApiKey, (responseCode, text) => {
			GetDeveloperTournamentListResponse response = JsonUtility.FromJson<GetDeveloperTournamentListResponse>(text);

			// A 204 status or an empty body means no tournaments. Setting the list to null also
			// stops the end-date scan in Update.
			if (responseCode == 204L || string.IsNullOrEmpty(text)) {
				DebugLog("Could not find any tournaments. Response code = '" + responseCode + "', text response = '" + text + "'");
				tournaments = null;
				noTournamentsMessage.SetActive(true);
				tournamentListParent.gameObject.SetActive(false);
				return;
			}

			tournaments = response.tournaments;
			// Reached when the body parsed but the tournaments array is null; the empty-list
			// message is shown just as for a 204.
			if (tournaments == null) {
				Debug.LogError("Valid '/tournaments' response but tournaments array is empty. Response code = '" + responseCode + "', text response = '" + text + "'");
				noTournamentsMessage.SetActive(true);
				tournamentListParent.gameObject.SetActive(false);
				return;
			}

			DebugLog("Got " + tournaments.Length + " tournaments, populating list.\nText response = " + text);

			// Cleared again in the callback because overlapping refreshes each fill the list.
			// Without this, rows from an earlier response would remain next to the new ones.
			for (int i = 0; i < tournamentListParent.childCount; i++) {
				GameObject child = tournamentListParent.GetChild(i).gameObject;
				if (child.name.Contains("(Clone)"))
					Destroy(child);
			}

			for (int i = 0; i < tournaments.Length; i++) {
				GetTournamentListResponse_Tournament tournament = tournaments[i];
				GameObject listItem = Instantiate<GameObject>(tournamentListItemPrefab, tournamentListParent);
				// Featured tournaments move to the top and others to the bottom. Each later
				// featured row is inserted above the earlier ones, so featured rows appear in
				// reverse response order.
				listItem.transform.SetSiblingIndex(IsFeaturedTournament(tournament.title) ? 0 : tournamentListParent.childCount - 1);
				listItem.GetComponent<TournamentListItem>().Init(this, tournament);
			}
		}, null);
	}

	/// <summary>
	/// Sends one match-details GET per valid stored match. The responses can arrive in any order.
	/// All callbacks from one call share the captured recentTournamentBeingShown flag, so once one
	/// popup is shown, the remaining responses of that call are ignored.
	/// </summary>
	private void CheckForRecentTournaments() {
		bool recentTournamentBeingShown = false;
		DebugLog("CheckForRecentTournaments(): Checking for finished matches in '" + matchesRecentlyPlayed.Count + "' recent ones");

		for (int i = 0; i < matchesRecentlyPlayed.Count; i++) {
			MatchInfo match = matchesRecentlyPlayed[i];
			if (!match.IsValid())
				continue;

			string url = baseUrl + "/matches/" + match.matchId;
			DuelsGetRequest(url, gameApiKey, (responseCode, text) => {
				if (recentTournamentBeingShown)
					return;

				GetMatchDetailsResponse matchDetails = JsonUtility.FromJson<GetMatchDetailsResponse>(text);
				// A response with an empty body is logged and that match is skipped.
				if (string.IsNullOrEmpty(text)) {
					Debug.LogError("Could not get GetMatchDetailsResponse for match '" + match.matchId + "', returned text was null.");
					return;
				}

				TimeSpan timeLeft = matchDetails.tournamentDetails.GetEndDate().Subtract(DateTime.UtcNow);
				// Matches whose tournament has not ended are left in the list untouched; only
				// ended tournaments can produce a popup.
				if (timeLeft.TotalMilliseconds < 0d) {
					DebugLog("Found recently finished match '" + match.matchId + "' in tournament '" + match.tournamentId + "', time left = '" + timeLeft + "'");
					// Tournaments with real-world prizes go through the award check, which can
					// drop fulfilled matches or hold back the popup. All other ended tournaments
					// show the popup at once.
					if (DoesTournamentContainRealWorldPrizes(matchDetails.tournamentDetails)) {
						DebugLog("Tournament '" + match.tournamentId + "' / match '" + match.matchId + "' has real world prizes, checking for unclaimed/unfulfilled ones before showing recent tournament popup.\nFull response text = '" + text + "'");
						recentTournamentBeingShown = AwardRealWorldPrizesIfWonAny(matchDetails, match.tournamentId, match.matchId);
					} else {
						recentTournamentBeingShown = true;
						ShowRecentTournament(matchDetails);
					}
				}
			}, null);
		}
	}

	/// <summary>
	/// Returns true as soon as any bundle's title or description matches a real-world keyword. A
	/// null bundle array returns false.
	/// </summary>
	private bool DoesTournamentContainRealWorldPrizes(GetMatchDetailsResponse_TournamentDetails _tournamentDetails) {
		if (_tournamentDetails.prizeBundles != null) {
			for (int i = 0; i < _tournamentDetails.prizeBundles.Length; i++) {
				if (IsRealWorldPrize(_tournamentDetails.prizeBundles[i]))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks only at the first awarded prize, comparing its status without regard to case.
	/// FULFILLED removes the match from the stored list and shows nothing. UNCLAIMED and CLAIMED
	/// show the popup at most once every 120 s per prize id. Any other status throws inside the
	/// response callback. The return value tells the caller whether a popup was opened.
	/// </summary>
	private bool AwardRealWorldPrizesIfWonAny(GetMatchDetailsResponse _matchDetails, string _tournamentId, string _matchId) {
		if (_matchDetails.awardedPrizes == null || _matchDetails.awardedPrizes.Length == 0)
			return false;

		GetMatchDetailsResponse_AwardedPrize awardedPrize = _matchDetails.awardedPrizes[0];
		switch (awardedPrize.status.ToUpper()) {
		case "UNCLAIMED":
		case "CLAIMED":
			break;
		case "FULFILLED":
			DebugLog("Prize '" + awardedPrize.prizeTitle + "' status = '" + awardedPrize.status + "', removing from list.");
			RemoveMatchRecentlyPlayed(new MatchInfo(_tournamentId, _matchId));
			return false;
		default:
			throw new UnityException("Unhandled Awarded Prize status '" + awardedPrize.status + "'");
		}

		string awardedPrizeId = awardedPrize.awardedPrizeId;
		// Example: shown at Time.time 10, the stored limit is 130. A check at 60 is suppressed; a
		// check at 131 shows the popup again and moves the limit to 251.
		if (!awardedPrizeClaimTimes.ContainsKey(awardedPrizeId) || Time.time > awardedPrizeClaimTimes[awardedPrizeId]) {
			DebugLog("Prize '" + awardedPrize.prizeTitle + "' status = '" + awardedPrize.status + ": not already shown in the last while, showing popup.");
			if (!awardedPrizeClaimTimes.ContainsKey(awardedPrizeId))
				awardedPrizeClaimTimes.Add(awardedPrizeId, Time.time + 120f);
			else
				awardedPrizeClaimTimes[awardedPrizeId] = Time.time + 120f;
			ShowRecentTournament(_matchDetails);
			return true;
		}

		DebugLog("Prize '" + awardedPrize.prizeTitle + "' status = '" + awardedPrize.status + ": shown in the last while (" + (int)(awardedPrizeClaimTimes[awardedPrizeId] - Time.time) + "s ago), not re-showing popup just yet.");
		return false;
	}

	/// <summary>
	/// Hides the popup first so the activeSelf check further down can tell whether a matching
	/// bundle opened it. It also makes this match the current one. The leaderboard request asks for
	/// one neighbour around the player so that the player's rank is returned.
	/// </summary>
	private void ShowRecentTournament(GetMatchDetailsResponse _matchDetails) {
		recentTournamentPopup.gameObject.SetActive(false);
		currentMatch = new MatchInfo(_matchDetails.tournamentDetails.tournamentId, _matchDetails.matchId);
		DebugLog("ShowRecentTournament: Getting player's leaderboard rank for tournament '" + currentMatch.tournamentId + "', match '" + currentMatch.matchId + "'");

		string url = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?currentPlayerNeighbors=1";
		DuelsGetRequest(url, gameApiKey, (responseCode, text) => {
			if (string.IsNullOrEmpty(text))
				throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");

			GetMatchLeaderboardResponse leaderboard = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
			if (leaderboard == null || leaderboard.currentPlayer == null)
				throw new UnityException("Could not get or parse leaderboard\ntext = " + text);

			DebugLog("Got valid leaderboard response, text = " + text);

			GetMatchDetailsResponse_PrizeBundle[] prizeBundles = _matchDetails.tournamentDetails.prizeBundles;
			int rank = leaderboard.currentPlayer.rank;
			for (int i = 0; prizeBundles != null && i < prizeBundles.Length; i++) {
				GetMatchDetailsResponse_PrizeBundle prizeBundle = prizeBundles[i];
				// Rank bounds are inclusive. Rank 2 with bundles 1–1 and 2–3 picks the second. If
				// ranges overlap, each matching bundle re-initialises the popup and the last one
				// wins.
				if (prizeBundle.rankFrom <= rank && prizeBundle.rankTo >= rank) {
					DebugLog("Player's rank (" + rank + ") matches prize '" + prizeBundle.title + "'");
					// Passes the id of the first awarded prize, or null when the match awarded
					// nothing.
					string awardedPrizeId = _matchDetails.awardedPrizes == null || _matchDetails.awardedPrizes.Length == 0 ? null : _matchDetails.awardedPrizes[0].awardedPrizeId;
					recentTournamentPopup.Init(this, _matchDetails.tournamentDetails, _matchDetails.matchId, rank, prizeBundle, awardedPrizeId);
					recentTournamentPopup.gameObject.SetActive(true);
				}
			}

			// No bundle covered the rank, so the popup opens with no prize and no awarded prize
			// id.
			if (!recentTournamentPopup.gameObject.activeSelf) {
				DebugLog("Player's rank (" + rank + ") did not match any prizes.");
				recentTournamentPopup.Init(this, _matchDetails.tournamentDetails, _matchDetails.matchId, rank, null, null);
				recentTournamentPopup.gameObject.SetActive(true);
			}
		}, null);
	}

	public void CloseTournamentsBrowser() {
		CloseDuels();
	}

	#endregion		// DUELS EVENTS LIST


	#region DUELS PLAYER EVENTS

	/// <summary>
	/// Points currentMatch at the chosen tournament with no match id, then looks for a stored match
	/// in that tournament. A stored match enables the leaderboard button and starts fetching its
	/// score; without one the score is reset to 0.
	/// </summary>
	public void TournamentSelected(GetTournamentListResponse_Tournament _tournament) {
		lastTournamentEntered = _tournament;
		browseTournamentsScreen.SetActive(false);
		currentMatch.tournamentId = lastTournamentEntered.tournamentId;
		currentMatch.matchId = null;
		tournamentDetails.Init(this, lastTournamentEntered);
		tournamentDetails.enableLeaderboardButton = CheckTournamentForRecentlyPlayedMatch(currentMatch.tournamentId);
		tournamentDetails.gameObject.SetActive(true);
	}

	/// <summary>
	/// Takes the first stored match in this tournament. Its id goes into currentMatch, so
	/// PlayTournamentMatch re-enters that match instead of entering the tournament again.
	/// </summary>
	private bool CheckTournamentForRecentlyPlayedMatch(string _tournamentId) {
		for (int i = 0; i < matchesRecentlyPlayed.Count; i++) {
			MatchInfo match = matchesRecentlyPlayed[i];
			if (match.tournamentId == _tournamentId) {
				currentMatch.matchId = match.matchId;
				DebugLog("Found previous match '" + currentMatch.matchId + "' in tournament '" + _tournamentId + "', getting best score from this match");
				CheckMatchForHighestScore(currentMatch.matchId);
				return true;
			}
		}
		highestScore = 0;
		return false;
	}

	/// <summary>
	/// Seeds highestScore with the server's best for this match. GameHasFinished then raises it
	/// only when a new game beats it: a server score of 300 and a game of 250 submits 300, while a
	/// game of 420 submits 420.
	/// </summary>
	private void CheckMatchForHighestScore(string _matchId) {
		string url = baseUrl + "/matches/" + _matchId;
		DuelsGetRequest(url, gameApiKey, (responseCode, text) => {
			if (string.IsNullOrEmpty(text)) {
				highestScore = 0;
				Debug.LogError("Could not get GetMatchDetailsResponse, returned text was empty.");
			} else {
				GetMatchDetailsResponse matchDetails = JsonUtility.FromJson<GetMatchDetailsResponse>(text);
				highestScore = matchDetails.score;
				DebugLog("Score from previous play of match '" + currentMatch.matchId + "' = '" + highestScore + "'\nResponse text = " + text);
			}
		}, null);
	}

	/// <summary>
	/// Both branches send the same body, {"playerAttributes":{...}}. With a known match it posts to
	/// that match's enter endpoint. Otherwise it enters the tournament and adopts the returned
	/// match id. Each branch then hides the details screen and starts gameplay with the response
	/// metadata.
	/// </summary>
	public void PlayTournamentMatch() {
		string attributes = RefreshPlayerAttributes();
		string parameters = "{\"playerAttributes\":" + attributes + "}";

		if (currentMatch.IsValid()) {
			DebugLog("Already have a valid matchId '" + currentMatch.matchId + "', playing that one.");
			string url = baseUrl + "/matches/" + currentMatch.matchId + "/enter";
			DuelsPostRequest(url, parameters, gameApiKey, true, (responseCode, text) => {
				EnterMatchResponse response = JsonUtility.FromJson<EnterMatchResponse>(text);
				if (string.IsNullOrEmpty(text))
					throw new UnityException("Could not get EnterMatchResponse, returned text was null");
				if (response.matchId != currentMatch.matchId)
					Debug.LogError("Something's gone wrong, matchId in response doesn't match.\nResponse text = '" + text + "'");

				tournamentDetails.gameObject.SetActive(false);
				// The state is set before StartGameplay disables this panel, so the next OnEnable
				// submits the score.
				startState = StartStates.SubmitScore;
				StartGameplay(response.metadata);
			}, null);
		} else {
			string url = baseUrl + "/tournaments/" + currentMatch.tournamentId + "/enter";
			DuelsPostRequest(url, parameters, gameApiKey, true, (responseCode, text) => {
				EnterTournamentResponse response = JsonUtility.FromJson<EnterTournamentResponse>(text);
				if (string.IsNullOrEmpty(text))
					throw new UnityException("Could not get EnterTournamentRepsonse, returned text was null");

				// The new match id is what SubmitGameScore and the leaderboard use. Since a match
				// now exists, the leaderboard button is enabled.
				currentMatch.matchId = response.matchId;
				tournamentDetails.enableLeaderboardButton = true;
				DebugLog("Entered tournament '" + currentMatch.tournamentId + "', match ID '" + currentMatch.matchId + "', attemptsRemaining = " + response.attemptsRemaining + "\nFull response text = " + text);

				tournamentDetails.gameObject.SetActive(false);
				startState = StartStates.SubmitScore;
				StartGameplay(response.metadata);
			}, null);
		}
	}

	/// <summary>
	/// Replacing currentMatch drops the tournament and match ids, so the next selection starts
	/// clean.
	/// </summary>
	public void CloseTournamentDetails() {
		tournamentDetails.gameObject.SetActive(false);
		browseTournamentsScreen.SetActive(true);
		currentMatch = new MatchInfo();
	}

	#endregion		// DUELS PLAYER EVENTS


	#region DUELS MATCH LEADERBOARD

	/// <summary>
	/// Clears both lists, then sends two GETs with the same limit. The first fills the main list.
	/// The second also asks for neighbours, and its rows go to the your-score parent. Each response
	/// writes to its own parent, so their arrival order does not matter.
	/// </summary>
	public void ViewLeaderboard(int _currentPlayerNeighbors, int _limit) {
		DebugLog("Viewing leaderboard for tournament ID '" + currentMatch.tournamentId + "', matchId '" + currentMatch.matchId + "'");

		// DestroyImmediate is needed here because the loop ends only when childCount drops. A
		// deferred Destroy would leave the count unchanged and the loop would never end.
		while (leaderboardListParent.childCount > 0)
			DestroyImmediate(leaderboardListParent.GetChild(leaderboardListParent.childCount - 1).gameObject);

		if (yourScoreListItemParent != null) {
			for (int i = 0; i < yourScoreListItemParent.childCount; i++)
				Destroy(yourScoreListItemParent.GetChild(i).gameObject);
		}

		string url = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?limit=" + _limit;
		DuelsGetRequest(url, gameApiKey, (responseCode, text) => {
			if (string.IsNullOrEmpty(text))
				throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");

			GetMatchLeaderboardResponse leaderboard = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
			if (leaderboard == null || leaderboard.currentPlayer == null)
				throw new UnityException("Could not get or parse leaderboard\ntext = " + text);

			string log = "Got leaderboard, with current player '" + leaderboard.currentPlayer.playerName + "' rank '" + leaderboard.currentPlayer.rank + "'";
			if (leaderboard.leaderboard != null)
				log += " and '" + leaderboard.leaderboard.Length + "' other items.";
			else
				log += " but no other items in the 'leaderboard' array.";
			log = log + "\nfull response text: " + text;
			DebugLog(log);

			PopulateLeaderboard(leaderboard, _currentPlayerNeighbors, false);
		}, null);

		url = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?currentPlayerNeighbors=" + _currentPlayerNeighbors + "&limit=" + _limit;
		DuelsGetRequest(url, gameApiKey, (responseCode, text) => {
			if (string.IsNullOrEmpty(text))
				throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");

			GetMatchLeaderboardResponse leaderboard = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
			if (leaderboard == null || leaderboard.currentPlayer == null)
				throw new UnityException("Could not get or parse leaderboard\ntext = " + text);

			string log = "Got leaderboard, with current player '" + leaderboard.currentPlayer.playerName + "' rank '" + leaderboard.currentPlayer.rank + "'";
			if (leaderboard.leaderboard != null)
				log += " and '" + leaderboard.leaderboard.Length + "' other items.";
			else
				log += " but no other items in the 'leaderboard' array.";
			log = log + "\nfull response text: " + text;
			DebugLog(log);

			PopulateLeaderboard(leaderboard, _currentPlayerNeighbors, true);
		}, null);
	}

	/// <summary>
	/// Button hook: one neighbour and leaderboardItemsToShow rows (25 by default).
	/// </summary>
	public void ViewLeaderboard() {
		ViewLeaderboard(1, leaderboardItemsToShow);
	}

	/// <summary>
	/// Hides the details screen and shows the leaderboard titled with lastTournamentEntered. Each
	/// response item becomes a row in order; with no array, the only row is currentPlayer.
	/// currentPlayerRank and rankMax are computed only for the log.
	/// </summary>
	private void PopulateLeaderboard(GetMatchLeaderboardResponse _response, int _playerNeighbours, bool _isYourScore = false) {
		tournamentDetails.gameObject.SetActive(false);
		if (leaderboardEventTitleLabel != null)
			leaderboardEventTitleLabel.text = lastTournamentEntered.title;
		leaderboardScreen.SetActive(true);

		if (_response.leaderboard != null) {
			int currentPlayerRank = _response.currentPlayer.rank;
			int rankMax = 0;
			for (int i = 0; i < _response.leaderboard.Length; i++) {
				GetMatchLeaderboardResponse_LeaderboardItem item = _response.leaderboard[i];
				if (item.isCurrentPlayer)
					currentPlayerRank = item.rank;
				if (item.rank > rankMax)
					rankMax = item.rank;
			}
			DebugLog("currentPlayerRank = " + currentPlayerRank + ", rankMax = " + rankMax);

			for (int i = 0; i < _response.leaderboard.Length; i++)
				PopulateLeaderboardItem(_response.leaderboard[i], _isYourScore);
		} else {
			PopulateLeaderboardItem(_response.currentPlayer, _isYourScore);
		}
	}

	/// <summary>
	/// Rows for the your-score section are always highlighted as the current player; main-list rows
	/// follow the item's isCurrentPlayer flag.
	/// </summary>
	private void PopulateLeaderboardItem(GetMatchLeaderboardResponse_LeaderboardItem _player, bool _isYourScore = false) {
		GameObject listItem = Instantiate<GameObject>(leaderboardListItemPrefab, _isYourScore ? yourScoreListItemParent : leaderboardListParent);
		LeaderboardListItem leaderboardListItem = listItem.GetComponent<LeaderboardListItem>();
		leaderboardListItem.Init(_player, _isYourScore ? true : _player.isCurrentPlayer);
	}

	/// <summary>
	/// Returns to the tournament details screen, not the browser.
	/// </summary>
	public void CloseLeaderboardsScreen() {
		leaderboardScreen.SetActive(false);
		tournamentDetails.gameObject.SetActive(true);
	}

	#endregion		// DUELS MATCH LEADERBOARD


	#region GAMEPLAY AND SCORES

	/// <summary>
	/// Static, so gameplay code can report a score while this panel is disabled. It keeps the
	/// maximum: a best of 300 and a new score of 250 leaves 300.
	/// </summary>
	public static void GameHasFinished(int _score) {
		if (_score > highestScore)
			highestScore = _score;
	}

	public void PlaceholderGameFinishPressed() {
		int score;
		if (int.TryParse(placeholderScoreLabel.text, out score)) {
			GameHasFinished(score);
			placeholderGameScreen.SetActive(false);
			startState = StartStates.SubmitScore;
			OnEnable();
		} else {
			throw new UnityException("Could not parse '" + placeholderScoreLabel.text + "' into a valid number");
		}
	}

	/// <summary>
	/// Sends the best score as {"score":N} with a PUT to the current match. The success callback
	/// receives any HTTP status and always opens the leaderboard afterwards.
	/// </summary>
	private void SubmitGameScore() {
		DebugLog("Submitting game score of " + highestScore);

		SubmitScoreRequest request = new SubmitScoreRequest { score = highestScore };
		string url = baseUrl + "/matches/" + currentMatch.matchId + "/score";
		string parameters = JsonUtility.ToJson(request);

		DuelsPutRequest(url, parameters, gameApiKey, (responseCode, text) => {
			DebugLog("Submitted score for match '" + currentMatch.matchId + "', response text:\n" + text);
			// The match is remembered only after the score has been accepted (an error status is a
			// refusal), so unplayed entries never reach the results check.
			if (responseCode < 400L)
				SetMatchRecentlyPlayed(currentMatch);
			// Uses currentMatch, which still holds the match that was entered before gameplay.
			ViewLeaderboard();
		}, (responseCode, text) => {
			DebugLog("Failed to submitted score! Response text:\n" + text);
		});
	}

	#endregion		// GAMEPLAY AND SCORES


	#region ARRAYS

	/// <summary>
	/// Rebuilds the in-memory list from PlayerPrefs JSON. A missing key reads as an empty string
	/// and leaves the list empty.
	/// </summary>
	private void LoadMatchesRecentlyPlayed() {
		string json = PlayerPrefs.GetString(playerPrefsKey_matchesRecentlyPlayed);
		matchesRecentlyPlayed.Clear();
		if (!string.IsNullOrEmpty(json)) {
			MatchInfoArray stored = JsonUtility.FromJson<MatchInfoArray>(json);
			DebugLog("Matches recently played total = '" + stored.matches.Length + "', json = '" + json + "'");
			// A null or empty stored array leaves the list empty.
			if (stored.matches != null && stored.matches.Length != 0)
				matchesRecentlyPlayed.AddRange(stored.matches);
		}
	}

	/// <summary>
	/// Only matches with both ids set are stored, and duplicates are detected by matchId alone
	/// through MatchInfo equality. The list gets a new MatchInfo copy, so later in-place edits to
	/// currentMatch do not change the stored entry.
	/// </summary>
	private void SetMatchRecentlyPlayed(MatchInfo _matchInfo) {
		if (!_matchInfo.IsValid()) {
			Debug.LogError("Invalid tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "'");
		} else if (matchesRecentlyPlayed.Contains(_matchInfo)) {
			DebugLog("Match '" + _matchInfo.matchId + "' is already in the recently played list");
		} else {
			DebugLog("Adding tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' to matchesRecentlyPlayed");
			matchesRecentlyPlayed.Add(new MatchInfo(_matchInfo.tournamentId, _matchInfo.matchId));
			SaveMatchesRecentlyPlayed();
		}
	}

	/// <summary>
	/// The whole list is serialised through the wrapper class, and PlayerPrefs.Save writes it to
	/// disk at once instead of waiting for the app to quit.
	/// </summary>
	private void SaveMatchesRecentlyPlayed() {
		MatchInfoArray stored = new MatchInfoArray { matches = matchesRecentlyPlayed.ToArray() };
		string json = JsonUtility.ToJson(stored);
		DebugLog("Saving matchesRecentlyPlayed:\n" + json);
		PlayerPrefs.SetString(playerPrefsKey_matchesRecentlyPlayed, json);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// List.Remove uses MatchInfo.Equals, so the first entry with the same matchId is removed,
	/// whatever its tournamentId. The list is saved only when something was actually removed.
	/// </summary>
	private void RemoveMatchRecentlyPlayed(MatchInfo _matchInfo) {
		if (!_matchInfo.IsValid()) {
			Debug.LogError("Invalid tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "'");
		} else if (matchesRecentlyPlayed.Remove(_matchInfo)) {
			DebugLog("Removed tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' from matchesRecentlyPlayed");
			SaveMatchesRecentlyPlayed();
		} else {
			Debug.LogError("Could not find tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' to remove from recently played list");
		}
	}

	#endregion		// ARRAYS


	#region DUELS CLAIMING AND FULFILLMENT

	/// <summary>
	/// Matching ignores case because the title is lowercased: "Weekly SPECIAL" matches the entry
	/// "special". A match moves the tournament to the top of the browser list.
	/// </summary>
	public bool IsFeaturedTournament(string _tournamentTitle) {
		string title = _tournamentTitle.ToLower();
		for (int i = 0; i < realWorldTournamentSubstrings.Length; i++) {
			if (title.Contains(realWorldTournamentSubstrings[i]))
				return true;
		}
		return false;
	}

	/// <summary>
	/// A null description is replaced with an empty string in the bundle itself, so it is non-null
	/// for anyone reading the bundle afterwards. A keyword in either the title or the description
	/// makes the prize real-world.
	/// </summary>
	public bool IsRealWorldPrize(GetCommonResponse_PrizeBundle _prizeBundle) {
		string title = _prizeBundle.title.ToLower();
		if (_prizeBundle.description == null)
			_prizeBundle.description = string.Empty;
		string description = _prizeBundle.description.ToLower();

		for (int i = 0; i < realWorldPrizeSubstrings.Length; i++) {
			if (title.Contains(realWorldPrizeSubstrings[i]) || description.Contains(realWorldPrizeSubstrings[i]))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Both branches require a non-empty prizeIds array. A real-world prize is claimed through the
	/// server and the popup closes with null ids, so the match stays stored until the server
	/// reports it FULFILLED. An in-app prize adds currency and the popup closes with both ids,
	/// which removes the match from the list.
	/// </summary>
	public void AwardPrize(string _tournamentId, string _matchId, GetCommonResponse_PrizeBundle _prizeBundle, string _awardedPrizeId) {
		if (_prizeBundle == null)
			throw new UnityException("Could not award prize, _prizeBundle is null");
		if (_prizeBundle.prizeIds == null || _prizeBundle.prizeIds.Length == 0)
			throw new UnityException("Could not award prize '" + _prizeBundle.title + "', it contains no valid prizeIds.");

		if (IsRealWorldPrize(_prizeBundle)) {
			DebugLog("Prize '" + _prizeBundle.title + "' is a real world prize, opening URL");
			OpenRealWorldPrizeClaimingURL(_awardedPrizeId);
			CloseRecentTournamentDetails(null, null);
		} else {
			DebugLog("Prize '" + _prizeBundle.title + "' is an in-app prize, awarding player");
			if (!PrizeClaimed(_prizeBundle.title))
				Debug.LogError("Problem processing prize");
			CloseRecentTournamentDetails(_tournamentId, _matchId);
		}
	}

	/// <summary>
	/// Returns the first entry whose match substring appears in the lowercased title or
	/// description, unless its exclude substring (when set) appears in either. For example, match
	/// "gold" with exclude "mini" rejects "Gold Mini" and accepts "Gold Pack". An empty match
	/// substring matches every bundle. Null means no entry fits.
	/// </summary>
	public FeaturedPrizeInfo GetFeaturedPrizeInfo(GetCommonResponse_PrizeBundle _prizeBundle) {
		string title = _prizeBundle.title.ToLower();
		string description = _prizeBundle.description.ToLower();

		for (int i = 0; i < featuredPrizesInfo.Length; i++) {
			FeaturedPrizeInfo info = featuredPrizesInfo[i];
			string match = info.titleSubstringToMatch.ToLower();
			string notMatch = !string.IsNullOrEmpty(info.titleSubstringToNotMatch) ? info.titleSubstringToNotMatch.ToLower() : string.Empty;
			if (title.Contains(match) || description.Contains(match)) {
				if (notMatch.Length == 0 || (!title.Contains(notMatch) && !description.Contains(notMatch)))
					return info;
			}
		}

		DebugLog("Could not find Featured Prize Info matching prizeBundle '" + _prizeBundle.title + "', no Store URL for previewing this one");
		return null;
	}

	/// <summary>
	/// Claims a single awarded prize. Any failed ids, or an empty prize list, end the flow after
	/// logging. Otherwise the first claimed prize supplies the claim address: the encrypted form is
	/// decrypted with this device's private key, or the plain form is used. Application.OpenURL
	/// opens it outside the game.
	/// </summary>
	private void OpenRealWorldPrizeClaimingURL(string _awardedPrizeId) {
		ClaimPrizeListRequest request = new ClaimPrizeListRequest { awardedPrizeIds = new string[] { _awardedPrizeId } };
		string url = baseUrl + "/prizes/claim";
		string parameters = JsonUtility.ToJson(request);

		DuelsPostRequest(url, parameters, gameApiKey, true, (responseCode, text) => {
			ClaimPrizeListResponse response = JsonUtility.FromJson<ClaimPrizeListResponse>(text);
			if (string.IsNullOrEmpty(text))
				throw new UnityException("Could not get ClaimPrizeListResponse, returned text was null");

			if (response.failedAwardedPrizeIds != null && response.failedAwardedPrizeIds.Length != 0) {
				Debug.LogError("Failed to claim '" + response.failedAwardedPrizeIds.Length + " prizes!");
				for (int i = 0; i < response.failedAwardedPrizeIds.Length; i++)
					DebugLog("Failed to claimed prize: '" + response.failedAwardedPrizeIds[i] + "'");
				return;
			}

			if (response.prizes == null || response.prizes.Length == 0) {
				Debug.LogError("No repsonse.prizes found - no valid prize to claim! Repsonse text = '" + text + "'");
				return;
			}
			if (response.prizes != null && response.prizes.Length > 1)
				Debug.LogWarning("More than one claimed prizes not handled ('" + response.prizes.Length + "' in list), using first one.");

			ClaimPrizeListResponse_ClaimedPrize prize = response.prizes[0];
			DebugLog("Claimed prize '" + prize.encryptedPrizeInfo + "' for match '" + prize.matchId + "', opening URL '" + prize.prizeInfo + "'");

			string claimUrl;
			if (!string.IsNullOrEmpty(prize.encryptedPrizeInfo)) {
				claimUrl = DUELSEncryption.Crypto.Decrypt(privateKey, prize.encryptedPrizeInfo);
				DebugLog("Decrypted prize.encryptedPrizeInfo '" + prize.encryptedPrizeInfo + "' into claim URL '" + claimUrl + "'");
			} else if (!string.IsNullOrEmpty(prize.prizeInfo)) {
				claimUrl = prize.prizeInfo;
				DebugLog("Using plain text prize.prizeInfo for claim URL '" + claimUrl + "'");
			} else {
				throw new UnityException("Could not find valid prize claim URL in prizeInfo or encryptedPrizeInfo!");
			}

			Application.OpenURL(claimUrl);
		}, null);
	}

	/// <summary>
	/// Null ids skip the removal, which is how real-world claims keep their match stored. It then
	/// reloads the list and runs the recent check again, which can show the next finished match's
	/// popup straight away.
	/// </summary>
	public void CloseRecentTournamentDetails(string _tournamentId, string _matchId) {
		if (!string.IsNullOrEmpty(_tournamentId) && !string.IsNullOrEmpty(_matchId))
			RemoveMatchRecentlyPlayed(new MatchInfo(_tournamentId, _matchId));

		recentTournamentPopup.gameObject.SetActive(false);
		GetTournaments(TournamentFilterBys.live, Periods.all);
		CheckForRecentTournaments();
	}

	/// <summary>
	/// Label text for the popup's main button, from the localisation manager.
	/// </summary>
	public string GetClaimOrCloseText(bool claim) {
		return LocManager.instance.Get(claim ? LocIDs.Claim : LocIDs.Close);
	}

	/// <summary>
	/// Only the exact titles "First Prize", "Second Prize" and "Third Prize" give a reward. The
	/// reward is CalculateRewardForOwl scaled by that prize's multiplier, raised to its minimum
	/// when lower. For example, 1000 × 0.5 = 500 with a minimum of 800 adds 800. Any other title
	/// adds nothing and returns false.
	/// </summary>
	private bool PrizeClaimed(string _prizeTitle) {
		bool prizeFound = true;
		float multiplier = 0f;
		int minimum = 0;

		switch (_prizeTitle) {
		case "First Prize":
			multiplier = DesignManager.Instance.firstPrizeOwlMultiplier;
			minimum = DesignManager.Instance.firstPrizeMinimum;
			break;
		case "Second Prize":
			multiplier = DesignManager.Instance.secondPrizeOwlMultiplier;
			minimum = DesignManager.Instance.secondPrizeMinimum;
			break;
		case "Third Prize":
			multiplier = DesignManager.Instance.thirdPrizeOwlMultiplier;
			minimum = DesignManager.Instance.thirdPrizeMinimum;
			break;
		default:
			prizeFound = false;
			break;
		}

		if (prizeFound) {
			Keiwando.BigInteger.BigInteger reward = GameManager.MultiplierBigIntByFloat(Player.Instance.upgradeSystem.CalculateRewardForOwl(), multiplier);
			CurrencyManager.AddCurrency(reward >= minimum ? reward : minimum);
		}
		return prizeFound;
	}

	#endregion		// DUELS CLAIMING AND FULFILLMENT


	#region NAVIGATION AND POPUPS

	/// <summary>
	/// Switches from the Duels panel to the main menu. ShowError and the update popup use this too,
	/// so every error leaves Duels.
	/// </summary>
	public void CloseDuels() {
		PanelManager.Instance.DisableScreen(PanelID.Duels);
		PanelManager.Instance.EnableScreen(PanelID.MainMenu);
	}

	/// <summary>
	/// Disables this panel and starts play. Metadata from the enter response is parsed as
	/// MinigameData, with defaults when it is empty. The analytics event records the type from the
	/// metadata before the featured override changes it. A featured event forces the Horde minigame
	/// and, if set, the featured character. Type None starts the main game instead.
	/// </summary>
	private void StartGameplay(string _tournamentMetaData) {
		PanelManager.Instance.DisableScreen(PanelID.Duels);

		MinigameData minigameData = !string.IsNullOrEmpty(_tournamentMetaData) ? JsonUtility.FromJson<MinigameData>(_tournamentMetaData) : new MinigameData();

		Dictionary<string, object> payload = new Dictionary<string, object>();
		payload.Add("Event Type", minigameData.minigameType);
		AnalyticsManager.PayloadCustomEvent("Event_Played", payload);

		if (enableWhenFeaturedEvent[0].activeSelf) {
			minigameData.minigameType = MinigameType.Horde;
			if (!string.IsNullOrEmpty(featuredCharacterOverride))
				minigameData.characterOverrideID = featuredCharacterOverride;
		}

		if (minigameData.minigameType == MinigameType.None)
			UIManager.UI_MainMenu.StartGame();
		else
			MinigameManager.Instance.StartMinigame(minigameData);
	}

	/// <summary>
	/// The title and message are only logged; the popup always shows the fixed localised network
	/// error texts. Closing Duels afterwards means any error ends the current screen flow.
	/// </summary>
	private void ShowError(string _title, string _errorMessage) {
		Debug.LogWarning("Error! Title: '" + _title + "', Message: '" + _errorMessage + "'");
		PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(LocIDs.Error_Network, null, LocIDs.Error_Network_Message, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default, null, null, null);
		PopupWindowUI.instance.PopupOrQueue(popupInfo);
		CloseDuels();
	}

	/// <summary>
	/// The popup's confirm action is OpenAppOrPlayStore. Duels closes at once, whatever the player
	/// picks.
	/// </summary>
	private void ShowUpdateRequiredMessage() {
		PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(LocIDs.Popup_Version_Upgrade_Title, null, LocIDs.Popup_Version_Upgrade_Message, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default, null, new Action(OpenAppOrPlayStore), null);
		PopupWindowUI.instance.PopupOrQueue(popupInfo);
		CloseDuels();
	}

	/// <summary>
	/// Opens the store page first, then runs the popup's default confirm so the popup closes.
	/// </summary>
	private void OpenAppOrPlayStore() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplegames.torch");
		PopupWindowUI.instance.DefaultConfirmCallback();
	}

	/// <summary>
	/// Maps the saved highscore to a skill tier: below 400 is Beginner, 400–799 Intermediate, and
	/// 800 or more Expert. For example, exactly 400 gives Intermediate.
	/// </summary>
	private PlayerSkills GetPlayerSkill() {
		int highscore = SaveData.GetHighscore();
		if (highscore < 400)
			return PlayerSkills.Beginner;
		if (highscore < 800)
			return PlayerSkills.Intermediate;
		return PlayerSkills.Expert;
	}

	/// <summary>
	/// Supported when the remote version is at most the one this build handles: 3 passes and 4
	/// fails. The remote value comes back through the out parameter for logging.
	/// </summary>
	private bool IsEventsVersionSupported(out int _remoteVersion) {
		_remoteVersion = GameManager.eventsVersion;
		return remoteSettingsVersionSupported >= _remoteVersion;
	}

	#endregion		// NAVIGATION AND POPUPS


	#region DUELS ADMIN TOURNAMENT

	private void AddToLog(string _text) {
		consoleLines.Add(_text);
		if (consoleLines.Count > adminConsoleTextLines)
			consoleLines.RemoveAt(0);

		consoleSb.Length = 0;
		for (int i = 0; i < consoleLines.Count; i++) {
			consoleSb.Append(consoleLines[i]);
			consoleSb.Append("\n");
		}
		adminConsoleText.text = consoleSb.ToString();

		if (debugLogging)
			Debug.Log(_text);
	}

	/// <summary>
	/// Only checks that the Inspector list has entries and logs when it is empty.
	/// </summary>
	public void AddPrizes() {
		if (prizesToAdd.prizes.Length == 0)
			AddToLog("'Prizes To Add' not set in the Inspector!");
	}

	/// <summary>
	/// The sum of all four requirement arrays must be non-zero; otherwise a message is logged.
	/// </summary>
	public void AddRequirements() {
		if (requirementsGPS.Length + requirementsRange.Length + requirementsRegex.Length + requirementsValue.Length == 0)
			AddToLog("No requirements set in the Inspector!");
	}

	/// <summary>
	/// _index selects an Inspector entry. A missing title or description, or a zero start or end
	/// date, is reported in the console.
	/// </summary>
	public void AddTournament(int _index) {
		AddTournamentRequest tournament = tournamentsToAdd[_index];
		if (string.IsNullOrEmpty(tournament.title) || tournament.dateEnd == 0L || tournament.dateStart == 0L || string.IsNullOrEmpty(tournament.description))
			AddToLog("'Tournament' not set up in the Inspector!");
	}

	/// <summary>
	/// Logs when no tournament id has been entered in the Inspector.
	/// </summary>
	public void CloseTournament() {
		if (string.IsNullOrEmpty(tournamentIdToClose))
			AddToLog("'Tournament Id To Close' not set up in the Inspector!");
	}

	#endregion		// DUELS ADMIN TOURNAMENT


	#region DATA CLASSES

	/// <summary>
	/// GetFeaturedPrizeInfo matches a prize bundle against these two substrings; storePageUrl rides
	/// along for the caller.
	/// </summary>
	[Serializable]
	public class FeaturedPrizeInfo {
		public string titleSubstringToMatch;
		public string titleSubstringToNotMatch;
		public string storePageUrl;
	}

	/// <summary>
	/// Persisted pair of ids. Equality compares matchId only, so List.Contains and List.Remove
	/// treat entries with the same match as one even when their tournament ids differ.
	/// </summary>
	[Serializable]
	public class MatchInfo {
		public string tournamentId;
		public string matchId;

		public MatchInfo() {
			tournamentId = matchId = null;
		}

		public MatchInfo(string _tournamentId, string _matchId) {
			tournamentId = _tournamentId;
			matchId = _matchId;
		}

		/// <summary>
		/// Both ids must be non-empty; storing, removing and re-entering a match all check this
		/// first.
		/// </summary>
		public bool IsValid() {
			return !string.IsNullOrEmpty(tournamentId) && !string.IsNullOrEmpty(matchId);
		}

		public static bool operator ==(MatchInfo a, MatchInfo b) {
			return a.matchId == b.matchId;
		}

		public static bool operator !=(MatchInfo a, MatchInfo b) {
			return a.matchId != b.matchId;
		}

		/// <summary>
		/// List.Contains and List.Remove call this, so the operator's matchId comparison is what
		/// defines duplicates.
		/// </summary>
		public override bool Equals(object obj) {
			return this == (MatchInfo)obj;
		}

		/// <summary>
		/// A constant hash stays consistent with matchId equality, since equal instances always
		/// share a hash.
		/// </summary>
		public override int GetHashCode() {
			return 0;
		}
	}

	/// <summary>
	/// JsonUtility cannot serialise a top-level array, so the recently played list is wrapped in an
	/// object with a single array field.
	/// </summary>
	[Serializable]
	public class MatchInfoArray {
		public MatchInfo[] matches;
	}

	/// <summary>
	/// JsonUtility maps JSON keys to public field names exactly, so renaming a field in a response
	/// class leaves that value at its default after parsing.
	/// </summary>
	[Serializable]
	public class RegisterResponse {
		public string encryptedPlayerToken;
		public string externalPlayerId;
		public string message;
	}

	[Serializable]
	public class AuthPlayerRequest {
		public string advertisingId;
		public string encryptedPayload;
		public string playerName;
		public string deviceOSType;
		public string appBuildType;
	}

	[Serializable]
	public class AuthPlayerResponse {
		public string sessionApiKey;
		public string sessionId;
		/// <summary>
		/// A long timestamp from the server; this class does not read it.
		/// </summary>
		public long sessionExpirationDate;
		public string message;
	}

	[Serializable]
	public class GetDeveloperTournamentListResponse {
		public GetTournamentListResponse_Tournament[] tournaments;
	}

	[Serializable]
	public class GetTournamentListResponse_Tournament {
		public bool canEnter;
		/// <summary>
		/// Milliseconds since the Unix epoch, turned into UTC DateTimes by GetStartDate and
		/// GetEndDate.
		/// </summary>
		public long dateEnd;
		public long dateStart;
		public string imageUrl;
		public int matchesPerPlayer;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetTournamentListResponse_PrizeBundle[] prizeBundles;
		public string title;
		public string subtitle;
		public string tournamentId;

		public DateTime GetStartDate() {
			return LongToDate(dateStart);
		}

		public DateTime GetEndDate() {
			return LongToDate(dateEnd);
		}
	}

	/// <summary>
	/// Shared base for prize bundles, so IsRealWorldPrize, AwardPrize and GetFeaturedPrizeInfo
	/// accept bundles from both list and match responses.
	/// </summary>
	[Serializable]
	public class GetCommonResponse_PrizeBundle {
		public string description;
		public string imageUrl;
		public string[] prizeIds;
		public int rankFrom;
		public int rankTo;
		public string title;
	}

	[Serializable]
	public class GetTournamentListResponse_PrizeBundle : GetCommonResponse_PrizeBundle {
	}

	[Serializable]
	public class GetPrizeDetailsResponse {
		public long dateCreated;
		public long dateExpired;
		public string description;
		public string imageUrl;
		public string prizeId;
		public string prizeInfoType;
		public string title;
	}

	[Serializable]
	public class GetTournamentDetails {
		public string sessionId;
		public string apiKey;
		public string tournamentId;
		public string playerAttributes;
	}

	[Serializable]
	public class GetDeveloperTournamentDetailsResponse {
		public bool canEnter;
		public long dateEnd;
		public long dateStart;
		public string description;
		public bool hasAccessKey;
		public string imageUrl;
		public int matchesPerPlayer;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetTournamentListResponse_PrizeBundle[] prizeBundles;
		public string scoreType;
		public string subtitle;
		public string title;
		public string tournamentId;
		public string winType;
	}

	[Serializable]
	public class GetPrizeDetails {
		public string sessionId;
		public string apiKey;
		public string prizeId;
	}

	[Serializable]
	public class EnterTournamentRequest {
		public string accessKey;
		/// <summary>
		/// JsonUtility does not serialise Dictionary fields; the request bodies in this class build
		/// the attribute JSON by hand instead.
		/// </summary>
		public Dictionary<string, string> playerAttributes;
	}

	[Serializable]
	public class EnterTournamentResponse {
		public int attemptsRemaining;
		public string matchId;
		public string metadata;
		public string tournamentId;
	}

	[Serializable]
	public class GetMatchListResponse {
		public GetMatchListResponse_Match[] matches;
		public GetMatchListResponse_PlayerGeneratedMatch[] playerMatches;
	}

	[Serializable]
	public class GetMatchListResponse_Match {
		public int attemptsRemaining;
		public bool canEnter;
		public long dateEnd;
		public long dateStart;
		public string imageUrl;
		public string matchId;
		public int matchesPerPlayer;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetMatchListResponse_PrizeBundle[] prizeBundles;
		public string subtitle;
		public string title;
		public string tournamentId;
	}

	[Serializable]
	public class GetMatchListResponse_PlayerGeneratedMatch {
		public int attemptsRemaining;
		public string creatorPlayername;
		public long dateEnd;
		public long dateStart;
		public string imageUrl;
		public string matchId;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public string subtitle;
		public string title;
		public string tournamentId;
	}

	[Serializable]
	public class GetMatchListResponse_PrizeBundle {
		public string description;
		public string imageUrl;
		public string[] prizeIds;
		public int rankFrom;
		public int rankTo;
		public string title;
	}

	[Serializable]
	public class GetMatchDetailsResponse {
		public int attemptsRemaining;
		/// <summary>
		/// AwardRealWorldPrizesIfWonAny and ShowRecentTournament read only the first element.
		/// </summary>
		public GetMatchDetailsResponse_AwardedPrize[] awardedPrizes;
		public bool canEnter;
		public int lastScore;
		public long lastScoreDate;
		public string matchId;
		/// <summary>
		/// CheckMatchForHighestScore uses this value to seed highestScore.
		/// </summary>
		public int score;
		public long scoreDate;
		public GetMatchDetailsResponse_TournamentDetails tournamentDetails;
	}

	[Serializable]
	public class GetMatchDetailsResponse_AwardedPrize {
		public string awardedPrizeId;
		/// <summary>
		/// UNCLAIMED, CLAIMED and FULFILLED are handled, compared without regard to case; any other
		/// value throws in AwardRealWorldPrizesIfWonAny.
		/// </summary>
		public string status;
		public string prizeTitle;
	}

	[Serializable]
	public class GetMatchDetailsResponse_PrizeBundle : GetCommonResponse_PrizeBundle {
	}

	[Serializable]
	public class GetMatchDetailsResponse_TournamentDetails {
		public string accessKey;
		public string creatorPlayerName;
		public string creatorExternalPlayerId;
		/// <summary>
		/// Milliseconds since the epoch. CheckForRecentTournaments compares GetEndDate with UtcNow
		/// to find finished matches.
		/// </summary>
		public long dateEnd;
		public long dateStart;
		public string description;
		public string imageUrl;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public GetMatchDetailsResponse_PrizeBundle[] prizeBundles;
		public string title;
		public string subtitle;
		public string tournamentId;

		public DateTime GetStartDate() {
			return LongToDate(dateStart);
		}

		public DateTime GetEndDate() {
			return LongToDate(dateEnd);
		}
	}

	[Serializable]
	public class EnterMatch {
	}

	[Serializable]
	public class EnterMatchRequest {
		/// <summary>
		/// Also a Dictionary, which JsonUtility skips; PlayTournamentMatch sends the attributes as
		/// hand-built JSON instead.
		/// </summary>
		public Dictionary<string, string> playerAttributes;
	}

	[Serializable]
	public class EnterMatchResponse {
		public int attemptsRemaining;
		public string matchId;
		/// <summary>
		/// Passed to StartGameplay and parsed as MinigameData when it is non-empty.
		/// </summary>
		public string metadata;
		public string tournamentId;
	}

	[Serializable]
	public class SubmitScoreRequest {
		/// <summary>
		/// Serialised by SubmitGameScore as {"score":N}.
		/// </summary>
		public int score;
	}

	[Serializable]
	public class AddAttempts {
		public string matchId;
		public AddAttemptsRequest addAttemptsRequest;
	}

	[Serializable]
	public class AddAttemptsRequest {
		public int addAttempts;
	}

	[Serializable]
	public class AddAttemptsResponse {
		public int addAttemptsRemaining;
	}

	[Serializable]
	public class GetMatchLeaderboardResponse {
		/// <summary>
		/// Both leaderboard callbacks throw when this is missing, and ShowRecentTournament reads
		/// the rank from it.
		/// </summary>
		public GetMatchLeaderboardResponse_LeaderboardItem currentPlayer;
		public GetMatchLeaderboardResponse_LeaderboardItem[] leaderboard;
		public GetMatchLeaderboardResponse_LeaderboardItem[] neighbors;
		public string next;
	}

	[Serializable]
	public class GetMatchLeaderboardResponse_LeaderboardItem {
		public string externalPlayerId;
		/// <summary>
		/// PopulateLeaderboard uses it for currentPlayerRank, and PopulateLeaderboardItem uses it
		/// to highlight main-list rows.
		/// </summary>
		public bool isCurrentPlayer;
		public string playerName;
		public int rank;
		public int score;
	}

	[Serializable]
	public class ClaimPrizes {
		public ClaimPrizeListRequest claimPrizeListRequest;
	}

	[Serializable]
	public class ClaimPrizeListRequest {
		public string[] awardedPrizeIds;
	}

	[Serializable]
	public class ClaimPrizeListResponse {
		public string externalPlayerId;
		public string[] failedAwardedPrizeIds;
		public ClaimPrizeListResponse_ClaimedPrize[] prizes;
	}

	[Serializable]
	public class ClaimPrizeListResponse_ClaimedPrize {
		public string matchId;
		/// <summary>
		/// Decrypted with this device's private key to get the claim address;
		/// OpenRealWorldPrizeClaimingURL prefers it over prizeInfo.
		/// </summary>
		public string encryptedPrizeInfo;
		/// <summary>
		/// Plain-text claim address, used only when encryptedPrizeInfo is empty.
		/// </summary>
		public string prizeInfo;
		public string prizeInfotype;
		public string status;
	}

	[Serializable]
	public class FulfillPrizes {
		public FulfillPrizeListRequest fulfillPrizeListRequest;
	}

	[Serializable]
	public class FulfillPrizeListRequest {
		public string[] awardedPrizeIds;
	}

	[Serializable]
	public class FulfillPrizeListResponse {
		public string externalPlayerId;
		public string[] failedAwardedPrizeIds;
		public FulfillPrizeListResponse_FulfilledPrize[] prizes;
	}

	[Serializable]
	public class FulfillPrizeListResponse_FulfilledPrize {
		public string matchId;
		public string encryptedPrizeInfo;
		public string prizeInfoType;
		public string status;
	}

	[Serializable]
	public class UpdatePlayer {
		public UpdatePlayerRequest updatePlayerRequest;
	}

	[Serializable]
	public class UpdatePlayerRequest {
		public string devicePushNotificationToken;
		public string playerName;
	}

	[Serializable]
	public class AddPlayerTournament {
		public AddPlayerTournamentRequest addPlayerTournamentRequest;
	}

	[Serializable]
	public class AddPlayerTournamentRequest {
		public long dateEnd;
		public long dateStart;
		public string descriptiosn;
		public bool generateAccessKey;
		public string metadata;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public string subtitle;
		public string title;
	}

	[Serializable]
	public class AddPlayerTournamentResponse {
		public string accessKey;
		public string matchId;
		public string scoreType;
		public string tournamentId;
	}

	[Serializable]
	public class GetPlayerTournaments {
		/// <summary>
		/// Enums serialise as their numeric values in JsonUtility, unlike the name strings placed
		/// in query strings.
		/// </summary>
		public TournamentFilterBys filterBy;
		public int limit;
		public Periods period;
	}

	[Serializable]
	public class GetPlayerTournamentListResponse {
		public GetTournamentListResponse_Tournament[] tournaments;
	}

	[Serializable]
	public class GetPlayerTournamentDetails {
		public string tournamentId;
	}

	[Serializable]
	public class GetPlayerTournamentDetailsResponse {
		public string accessKey;
		public string creatorPlayerName;
		public string creatorEcternalPlayerId;
		public long dateEnd;
		public long dateStart;
		public string description;
		public bool hasAccessKey;
		public int playerAttemptsPerMatch;
		public int playersPerMatch;
		public string scoreType;
		public string subtitle;
		public string title;
		public string tournamentId;
		public string winType;
	}

	[Serializable]
	public class UpdatePlayerTournament {
		public string tournamentId;
		public UpdatePlayerTournamentRequest updatePlayerTournamentRequest;
	}

	[Serializable]
	public class UpdatePlayerTournamentRequest {
		public string description;
		public bool generateAccessKey;
		public string metadata;
		public string subtitle;
		public string title;
	}

	[Serializable]
	public class UpdatePlayerTournamentResponse {
		public string accessKey;
		public string tournamentId;
	}

	[Serializable]
	public class EnterPlayerTournament {
		public string tournamentId;
		public EnterPlayerTournamentRequest enterPlayerTournamentRequest;
	}

	[Serializable]
	public class EnterPlayerTournamentRequest {
		public string accessKey;
	}

	[Serializable]
	public class EnterPlayerTournamentResponse {
		public int attemptsRemaining;
		public string matchId;
		public string metadata;
		public string tournamentId;
	}

	[Serializable]
	public class AddPrizeListRequest {
		public AddPrizeListRequest_Prize[] prizes;
	}

	[Serializable]
	public class AddPrizeListRequest_Prize {
		public string description;
		public string imageUrl;
		public string title;
		public string prizeInfo;
	}

	[Serializable]
	public class AddPrizeListResponse {
		public AddPrizeListResponse_Prize[] addedPrizes;
		public AddPrizeListResponse_Prize[] failedPrizes;
	}

	[Serializable]
	public class AddPrizeListResponse_Prize {
		public string description;
		public string imageUrl;
		public string prizeId;
		public string title;
		public string prizeInfo;
		public string prizeInfoType;
	}

	[Serializable]
	public class AddRequirementListRequest {
		public RequirementListType[] requirements;
	}

	[Serializable]
	public class RequirementListType {
		public string name;
		public string description;
		public string type;
		public string key;
	}

	[Serializable]
	public class RequirementListType_GPS : RequirementListType {
		public RequirementList_PermittedArea[] permittedAreas;
	}

	[Serializable]
	public class RequirementListType_Range : RequirementListType {
		public string high;
		public string low;
	}

	[Serializable]
	public class RequirementListType_Regex : RequirementListType {
		public string value;
	}

	[Serializable]
	public class RequirementListType_Value : RequirementListType {
		public string value;
	}

	[Serializable]
	public class RequirementListType_PermittedArea : RequirementListType {
	}

	/// <summary>
	/// Lists returned after adding requirements, split into added and failed entries.
	/// </summary>
	public class AddRequirementListResponse {
		public RequirementListResponse_Requirement[] addedRequirements;
		public RequirementListResponse_Requirement[] failedRequirements;
	}

	[Serializable]
	public class AddTournamentRequest {
		public long dateStart;
		public long dateEnd;
		public string description;
		/// <summary>
		/// Jagged arrays of requirement ids; JsonUtility does not serialise nested arrays.
		/// </summary>
		public string[][] entryRequirements;
		public string[][] visibilityRequirements;
		public bool generateAccessKey;
		public string imageUrl;
		public short matchesMax;
		public short matchesPerPlayer;
		public string metadata;
		public short playerAttemptsPerMatch;
		public int playersPerMatch;
		public AddTournament_PrizeBundle[] prizeBundles;
		public string scoreType;
		public string subtitle;
		public string title;
		public string winType;
	}

	[Serializable]
	public class AddTournamentResponse {
		public string accessKey;
		public long dateStart;
		public long dateEnd;
		public string description;
		public string[][] entryRequirements;
		public string[][] visibilityRequirements;
		public string imageUrl;
		public short matchesMax;
		public short matchesPerPlayer;
		public string metadata;
		public short playerAttemptsPerMatch;
		public int playerPerMatch;
		public AddTournament_PrizeBundle[] prizeBundles;
		public string scoreType;
		public string subtitle;
		public string title;
		public string winType;
	}

	[Serializable]
	public class AddTournament_PrizeBundle {
		public string description;
		public string imageUrl;
		public string[] prizeIds;
		public short rankFrom;
		public short rankTo;
		public string title;
	}

	[Serializable]
	public class AddTournamentSeriesRequest {
		public long cadence;
		public long duration;
		public long endTime;
		public long startTime;
	}

	[Serializable]
	public class AddTournamentSeriesResponse {
		public string seriesId;
		public string[] tournamentIds;
	}

	[Serializable]
	public class GetPrizeListResponse {
		public GetPrizeListResponses_Prize[] prizes;
	}

	[Serializable]
	public class GetPrizeListResponses_Prize {
		public string description;
		public string imageUrl;
		public string prizeId;
		public string title;
		public string prizeInfoType;
	}

	[Serializable]
	public class GetRequirementListResponse {
		public RequirementListType[] requirements;
	}

	[Serializable]
	public class RegisterPlayerRequest {
		public string advertisingId;
		public string encryptedPayload;
		public string vendorPlayerId;
	}

	[Serializable]
	public class RegisterPlayerResponse {
		public string encryptedPlayerToken;
		public string externalPlayerId;
	}

	[Serializable]
	public class RequirementListResponse_Requirement {
		public string name;
		public string description;
		public string type;
		public string key;
		public string value;
		public double high;
		public double low;
		public RequirementListType_PermittedArea[] permittedAreas;
		public string requirementId;
	}

	[Serializable]
	public class RequirementList_PermittedArea {
		public RequirementList_GPSCoordinates gpsCoordinates;
		/// <summary>
		/// Field initialisers give newly constructed areas this radius and unit.
		/// </summary>
		public double radius = 2500d;
		public string radiusUnits = "KILOMETERS";
	}

	[Serializable]
	public class RequirementList_GPSCoordinates {
		/// <summary>
		/// Default coordinates for a newly constructed entry.
		/// </summary>
		public double latitude = 37.87788;
		public double longitude = -96.71209;
	}

	#endregion		// DATA CLASSES


	#region ENUMS

	/// <summary>
	/// Filter values for match queries; no call in this class sends them.
	/// </summary>
	public enum MatchFilterBys {
		ClaimedPrizes = 0,
		UnclaimedPrizes = 1,
		FulfilledPrizes = 2,
		PrizesWon = 3,
		NoPrizesWon = 4,
		Live = 5,
		All = 6,
	}

	public enum MatchTypes {
		Developer = 0,
		PlayerGenerated = 1,
		All = 2,
	}

	/// <summary>
	/// The names are lowercase because GetTournaments inserts enum.ToString() directly into the
	/// query string, e.g. period=all.
	/// </summary>
	public enum Periods {
		all = 0,
		day = 1,
		week = 2,
		month = 3,
	}

	/// <summary>
	/// RefreshPlayerAttributes sends the lowercased name, e.g. "expert".
	/// </summary>
	public enum PlayerSkills {
		Beginner = 0,
		Intermediate = 1,
		Expert = 2,
	}

	/// <summary>
	/// OnEnable branches on this: RegOrAuth connects, and SubmitScore sends the finished game's
	/// score once before switching back.
	/// </summary>
	public enum StartStates {
		RegOrAuth = 0,
		SubmitScore = 1,
	}

	/// <summary>
	/// Lowercase for the same reason as Periods: GetTournaments writes the name into filterBy.
	/// </summary>
	public enum TournamentFilterBys {
		live = 0,
		upcoming = 1,
	}

	/// <summary>
	/// DuelsRequest handles these three methods and throws on any other value.
	/// </summary>
	private enum WebRequestTypes {
		GET = 0,
		POST = 1,
		PUT = 2,
	}

	#endregion		// ENUMS
}
