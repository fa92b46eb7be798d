using UnityEngine;

/// <summary>
/// An animated icon for cross promotion: the frames in play order and how fast they play.
/// Loaded from the promo bundle by the name in PromoData.animatedIconTexture.
/// </summary>
[CreateAssetMenu(fileName = "AnimatedTexture", menuName = "AnimatedTextureData", order = 2)]
public class AnimatedTextureData : ScriptableObject
{
    public Texture2D[] frames;
    public float framesPerSecond = 12f;
}
