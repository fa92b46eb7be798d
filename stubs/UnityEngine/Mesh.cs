// Stand-in for Unity's engine (Mesh and Font assets), written for this project: blank assets, nothing drawn.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Mesh() { }
    }

    public sealed class Font : Object
    {
    }
}
