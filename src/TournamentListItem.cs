using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the tournament browser (on DuelsManager's tournamentListItemPrefab): title, time
/// left and image of a live tournament. Its button opens the tournament's details.
/// </summary>
public class TournamentListItem : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text subtitleLabel;
    [SerializeField] private Text timeLeftLabel;

    [Header("Image Hookup")]
    [SerializeField] private RawImage tournamentImage;

    [Header("Button Hookup")]
    [SerializeField] private Button selectButton;

    private DuelsManager duelsManager;
    private DuelsManager.GetTournamentListResponse_Tournament tournament;

    #region Monobehaviour Functions
    private void Awake()
    {
        selectButton.onClick.AddListener(SelectTournament);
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

        // Featured tournaments show the game's own event art; the others show the server's image.
        if (duelsManager.IsFeaturedTournament(tournament.title))
        {
            duelsManager.GetImageByName(tournamentImage, duelsManager.featuredTournamentImageName);
        }
        else if (!string.IsNullOrEmpty(tournament.imageUrl))
        {
            duelsManager.GetImageFromURL(tournamentImage, tournament.imageUrl);
        }
    }

    /// <summary>
    /// Called by the row's button: hands the tournament to DuelsManager, which opens the details.
    /// </summary>
    public void SelectTournament()
    {
        if (duelsManager == null || tournament == null)
        {
            return;
        }

        duelsManager.TournamentSelected(tournament);
    }
}
