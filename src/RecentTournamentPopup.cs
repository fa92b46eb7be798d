using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown by DuelsManager when a tournament the player took part in has ended: the tournament,
/// the player's final rank and the prize won, if any. Its one button claims the prize, or just
/// closes the popup when there is none.
/// </summary>
public class RecentTournamentPopup : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text rankLabel;
    [SerializeField] private Text prizeTitleLabel;
    [SerializeField] private Text prizeDescriptionLabel;
    [SerializeField] private Text claimOrCloseLabel;

    [Header("Image Hookup")]
    [SerializeField] private RawImage tournamentImage;
    [SerializeField] private RawImage prizeImage;

    [Header("GameObject Hookup")]
    [SerializeField] private GameObject prizeContainer;
    [SerializeField] private GameObject noPrizeContainer;

    [Header("Button Hookup")]
    [SerializeField] private Button claimOrCloseButton;

    private DuelsManager duelsManager;
    private DuelsManager.GetMatchDetailsResponse_TournamentDetails tournamentDetails;
    private string matchId;
    private DuelsManager.GetMatchDetailsResponse_PrizeBundle prizeBundle;
    private string awardedPrizeId;
    private bool answered = false;

    #region Monobehaviour Functions
    private void Awake()
    {
        claimOrCloseButton.onClick.AddListener(ClaimOrClose);
    }
    #endregion

    /// <summary>
    /// _prizeBundle is null when the player's rank won nothing; _awardedPrizeId is the server's
    /// id of the prize awarded in this match, or null.
    /// </summary>
    public void Init(DuelsManager _duelsManager, DuelsManager.GetMatchDetailsResponse_TournamentDetails _tournamentDetails, string _matchId, int _rank, DuelsManager.GetMatchDetailsResponse_PrizeBundle _prizeBundle, string _awardedPrizeId)
    {
        duelsManager = _duelsManager;
        tournamentDetails = _tournamentDetails;
        matchId = _matchId;
        prizeBundle = _prizeBundle;
        awardedPrizeId = _awardedPrizeId;
        answered = false;

        titleLabel.text = tournamentDetails.title;
        rankLabel.text = "#" + _rank;

        if (duelsManager.IsFeaturedTournament(tournamentDetails.title))
        {
            duelsManager.GetImageByName(tournamentImage, duelsManager.featuredTournamentImageName);
        }
        else if (!string.IsNullOrEmpty(tournamentDetails.imageUrl))
        {
            duelsManager.GetImageFromURL(tournamentImage, tournamentDetails.imageUrl);
        }

        bool hasPrize = prizeBundle != null;
        prizeContainer.SetActive(hasPrize);
        noPrizeContainer.SetActive(!hasPrize);

        if (hasPrize)
        {
            prizeTitleLabel.text = prizeBundle.title;
            prizeDescriptionLabel.text = prizeBundle.description;
            if (!string.IsNullOrEmpty(prizeBundle.imageUrl))
            {
                duelsManager.GetImageFromURL(prizeImage, prizeBundle.imageUrl);
            }
        }
        else
        {
            prizeTitleLabel.text = string.Empty;
            prizeDescriptionLabel.text = string.Empty;
        }

        claimOrCloseLabel.text = duelsManager.GetClaimOrCloseText(hasPrize);
    }

    /// <summary>
    /// The popup's button: a won prize is awarded (coins, or the claim link of a real-world
    /// prize); with no prize the result is dismissed and the match leaves the recent list.
    /// </summary>
    public void ClaimOrClose()
    {
        // One answer per Init, so repeated taps cannot pay a prize twice.
        if (answered || duelsManager == null || tournamentDetails == null)
        {
            return;
        }

        answered = true;
        if (prizeBundle != null)
        {
            duelsManager.AwardPrize(tournamentDetails.tournamentId, matchId, prizeBundle, awardedPrizeId);
        }
        else
        {
            duelsManager.CloseRecentTournamentDetails(tournamentDetails.tournamentId, matchId);
        }
    }
}
