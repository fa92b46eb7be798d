using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays an AnimatedTextureData on the RawImage of this GameObject by stepping through its
/// frames over time. CrossPromoPopUp also borrows the RawImage to show promo videos.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class AnimateTexture : MonoBehaviour
{
    private AnimatedTextureData textureData;
    private RawImage image;
    private bool playing = false;
    private float playTime = 0f;
    private int currentFrame = -1;

    /// <summary>
    /// The RawImage the frames are drawn into, found on this GameObject.
    /// </summary>
    public RawImage Image
    {
        get
        {
            if (image == null)
            {
                image = GetComponent<RawImage>();
            }

            return image;
        }
    }

    #region Monobehaviour Functions
    private void Update()
    {
        if (!playing || textureData == null || textureData.frames == null || textureData.frames.Length == 0)
        {
            return;
        }

        // Unscaled time, so the icon keeps moving while the game is paused.
        playTime += Time.unscaledDeltaTime;
        ShowFrame((int)(playTime * textureData.framesPerSecond) % textureData.frames.Length);
    }
    #endregion

    /// <summary>
    /// Sets the animation to play and shows its first frame; Enable starts it.
    /// </summary>
    public void InitTextureData(AnimatedTextureData _data)
    {
        textureData = _data;
        playTime = 0f;
        currentFrame = -1;

        if (textureData != null && textureData.frames != null && textureData.frames.Length > 0)
        {
            ShowFrame(0);
        }
    }

    public void Enable()
    {
        playing = true;
        Image.enabled = true;
        Image.color = Color.white;
    }

    /// <summary>
    /// Stops the animation and hides the image.
    /// </summary>
    public void Disable()
    {
        playing = false;
        Image.enabled = false;
    }

    private void ShowFrame(int _frame)
    {
        if (_frame == currentFrame)
        {
            return;
        }

        currentFrame = _frame;
        Image.texture = textureData.frames[_frame];
    }
}
