// Stand-in for Unity's engine (Canvas), written for this project: UI roots hold their
// settings; nothing is drawn. The host's `screen` command lists the active children of Canvas objects as panels.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
