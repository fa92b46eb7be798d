using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a tournament leaderboard (on DuelsManager's leaderboardListItemPrefab): rank, name
/// and score, highlighted when it is the player's own row.
/// </summary>
public class LeaderboardListItem : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text rankLabel;
    [SerializeField] private Text nameLabel;
    [SerializeField] private Text scoreLabel;

    [Header("GameObject Hookup")]
    [SerializeField] private GameObject highlight;

    public void Init(DuelsManager.GetMatchLeaderboardResponse_LeaderboardItem _item, bool _highlight)
    {
        rankLabel.text = _item.rank.ToString();
        nameLabel.text = _item.playerName;
        scoreLabel.text = _item.score.ToString();
        highlight.SetActive(_highlight);
    }
}
