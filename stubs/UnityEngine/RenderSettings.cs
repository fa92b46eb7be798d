// Stand-in for Unity's engine (RenderSettings: the scene's lighting and fog values), written for this project.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
}
