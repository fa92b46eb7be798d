using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The details screen of the tournament picked in the browser: title, time left, image and
/// prizes, with play, leaderboard and back buttons that call DuelsManager. The leaderboard button
/// is usable once the player has a match in this tournament (enableLeaderboardButton).
/// </summary>
public class TournamentDetails : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text subtitleLabel;
    [SerializeField] private Text timeLeftLabel;
    [SerializeField] private Text prizesLabel;

    [Header("Image Hookup")]
    [SerializeField] private RawImage tournamentImage;

    [Header("Featured Prizes")]
    [SerializeField] private Transform featuredPrizeParent;

    [Header("Button Hookup")]
    [SerializeField] private Button playButton;
    [SerializeField] private Button leaderboardButton;
    [SerializeField] private Button backButton;

    /// <summary>
    /// Set by DuelsManager when the player has a match in this tournament; applied to the
    /// leaderboard button whenever the screen opens.
    /// </summary>
    public bool enableLeaderboardButton = false;

    private DuelsManager duelsManager;
    private DuelsManager.GetTournamentListResponse_Tournament tournament;

    #region Monobehaviour Functions
    private void Awake()
    {
        playButton.onClick.AddListener(PlayTournament);
        leaderboardButton.onClick.AddListener(ViewLeaderboard);
        backButton.onClick.AddListener(Close);
    }

    private void OnEnable()
    {
        RefreshButtons();
    }

    private void Update()
    {
        if (tournament != null)
        {
            timeLeftLabel.text = DuelsManager.FormatTimeLeft(tournament.GetEndDate());
        }
    }
    #endregion

    public void Init(DuelsManager _duelsManager, DuelsManager.GetTournamentListResponse_Tournament _tournament)
    {
        duelsManager = _duelsManager;
        tournament = _tournament;

        titleLabel.text = tournament.title;
        subtitleLabel.text = tournament.subtitle;
        timeLeftLabel.text = DuelsManager.FormatTimeLeft(tournament.GetEndDate());

        // DuelsManager.StartGameplay reads enableWhenFeaturedEvent[0] to pick the featured minigame,
        // so the featured objects are switched here, before play can be pressed.
        bool featured = duelsManager.IsFeaturedTournament(tournament.title);
        for (int i = 0; i < duelsManager.enableWhenFeaturedEvent.Length; i++)
        {
            duelsManager.enableWhenFeaturedEvent[i].SetActive(featured);
        }
        for (int i = 0; i < duelsManager.enableWhenNotFeaturedEvent.Length; i++)
        {
            duelsManager.enableWhenNotFeaturedEvent[i].SetActive(!featured);
        }

        if (featured)
        {
            duelsManager.GetImageByName(tournamentImage, duelsManager.featuredTournamentImageName);
        }
        else if (!string.IsNullOrEmpty(tournament.imageUrl))
        {
            duelsManager.GetImageFromURL(tournamentImage, tournament.imageUrl);
        }

        SetPrizes(featured);
        RefreshButtons();
    }

    /// <summary>
    /// Lists the prize bundles as "#rank: title" lines. A featured tournament also gets one
    /// featuredPrizePrefab per prize, whose button opens the prize's store page when
    /// DuelsManager knows one.
    /// </summary>
    private void SetPrizes(bool _featured)
    {
        for (int i = featuredPrizeParent.childCount - 1; i >= 0; i--)
        {
            Destroy(featuredPrizeParent.GetChild(i).gameObject);
        }

        string prizes = string.Empty;
        DuelsManager.GetTournamentListResponse_PrizeBundle[] prizeBundles = tournament.prizeBundles;
        if (prizeBundles == null)
        {
            prizesLabel.text = prizes;
            return;
        }

        for (int i = 0; i < prizeBundles.Length; i++)
        {
            DuelsManager.GetTournamentListResponse_PrizeBundle prizeBundle = prizeBundles[i];
            string ranks = prizeBundle.rankFrom == prizeBundle.rankTo ? prizeBundle.rankFrom.ToString() : prizeBundle.rankFrom + "-" + prizeBundle.rankTo;
            prizes += (prizes.Length > 0 ? "\n" : string.Empty) + "#" + ranks + ": " + prizeBundle.title;

            if (_featured && duelsManager.featuredPrizePrefab != null)
            {
                AddFeaturedPrize(prizeBundle);
            }
        }

        prizesLabel.text = prizes;
    }

    private void AddFeaturedPrize(DuelsManager.GetTournamentListResponse_PrizeBundle _prizeBundle)
    {
        GameObject prizeObject = Instantiate(duelsManager.featuredPrizePrefab, featuredPrizeParent, false);

        Text prizeTitle = prizeObject.GetComponentInChildren<Text>();
        if (prizeTitle != null)
        {
            prizeTitle.text = _prizeBundle.title;
        }

        RawImage prizeImage = prizeObject.GetComponentInChildren<RawImage>();
        if (prizeImage != null && !string.IsNullOrEmpty(_prizeBundle.imageUrl))
        {
            duelsManager.GetImageFromURL(prizeImage, _prizeBundle.imageUrl);
        }

        // GetFeaturedPrizeInfo lowers the description, which the server may leave out.
        if (_prizeBundle.description == null)
        {
            _prizeBundle.description = string.Empty;
        }

        DuelsManager.FeaturedPrizeInfo info = duelsManager.GetFeaturedPrizeInfo(_prizeBundle);
        Button storeButton = prizeObject.GetComponentInChildren<Button>();
        if (storeButton != null)
        {
            storeButton.interactable = info != null && !string.IsNullOrEmpty(info.storePageUrl);
            if (storeButton.interactable)
            {
                string storePageUrl = info.storePageUrl;
                storeButton.onClick.AddListener(() => Application.OpenURL(storePageUrl));
            }
        }
    }

    private void RefreshButtons()
    {
        if (tournament == null)
        {
            return;
        }

        DuelsManager.SetAnimatedButtonState(playButton, tournament.canEnter);
        DuelsManager.SetAnimatedButtonState(leaderboardButton, enableLeaderboardButton);
    }

    /// <summary>
    /// Play button: enters the tournament (or the player's match in it) and starts the run.
    /// </summary>
    public void PlayTournament()
    {
        if (duelsManager == null || tournament == null)
        {
            return;
        }

        if (!tournament.canEnter)
        {
            Debug.Log("Tournament '" + tournament.title + "' cannot be entered");
            return;
        }

        duelsManager.PlayTournamentMatch();
    }

    /// <summary>
    /// Leaderboard button: shows this tournament's leaderboard once the player has a match in it.
    /// </summary>
    public void ViewLeaderboard()
    {
        if (duelsManager == null || !enableLeaderboardButton)
        {
            return;
        }

        duelsManager.ViewLeaderboard();
    }

    /// <summary>
    /// Back button: returns to the tournament browser.
    /// </summary>
    public void Close()
    {
        if (duelsManager == null)
        {
            return;
        }

        duelsManager.CloseTournamentDetails();
    }
}
