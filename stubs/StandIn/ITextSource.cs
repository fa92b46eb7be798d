// Stand-in for Unity's engine (host side), written for this project: components that show text on screen
// (UnityEngine.UI.Text, TMPro.TMP_Text) implement this so the host's `screen` command can list their text.
namespace StandIn
{
    public interface ITextSource
    {
        string Text { get; }
    }
}
