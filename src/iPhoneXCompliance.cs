/*
 * Fits a RectTransform and its root CanvasScaler to tall-aspect screens and reports whether a
 * screen position lies inside a safe margin. The first SetUIOffsets call from any instance sets
 * the shared iPhoneX and isLandscape flags once, and later calls reuse them. When iPhoneX is set,
 * the rect is shrunk by both paddings along the long axis and shifted, and the scaler matches
 * height in landscape or width in portrait, with its reference resolution rotated to fit.
 * Instances with orientationCanSwap recheck the screen every 45 frames, and only the isMaster
 * instance updates the shared landscape flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class iPhoneXCompliance : MonoBehaviour
{
    /// <summary>
    /// Margins are fractions of the screen size, compared against normalized positions.
    /// </summary>
    private const float safeMarginTopBottom = 0.04f;
    private const float safeMarginLeftRight = 0.036f;

    public static bool initComplete = false;

    public static bool iPhoneX = false; //this makes our UI flexible for X

    public static bool isLandscape = false;


    [Header("General")]
    public bool isMaster = false;
    public bool orientationCanSwap = false;

    private RectTransform rectTrans;

    float footerPadding = 50; // default for NO home button
    float eyebrowPadding = 80;

    private static float screenWidth;
    private static float screenHeight;
    private bool localIsLandscape = false;

    private static float oneOverScreenWidth;
    private static float oneOverScreenHeight;

    void Awake()
    {
        SetUIOffsets(Screen.width, Screen.height);
    }

    private void LateUpdate()
    {
        if (!orientationCanSwap)
        {
            return;
        }

        // The check runs only on every 45th frame; non-master instances follow the landscape flag
        // that a master set.
        if (Time.frameCount % 45 == 0)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;

            if (isMaster)
            {
                isLandscape = screenWidth > screenHeight;
            }

            if (localIsLandscape != isLandscape)
            {
                localIsLandscape = isLandscape;
                SetUIOffsets(screenWidth, screenHeight);
            }
        }
    }

    //Call this whenever orientation or resolution changes
    public void SetUIOffsets(float _screenWidth, float _screenHeight)
    {
        if (!initComplete)
        {
            float ratio = 1;

            if (_screenWidth > _screenHeight)
            {
                ratio = _screenWidth / _screenHeight;
                isLandscape = true;
            }
            else
            {
                ratio = _screenHeight / _screenWidth;
                isLandscape = false;
            }

            if (ratio > 1.8f) // above 16:9 aspect ratio (above a standard iPhone 16:9 screen)
            {
                iPhoneX = true;
            }

            initComplete = true;
        }

        // These reciprocals are cached for IsPosInSafeZone; they are static, so the last call from
        // any instance wins.
        oneOverScreenWidth = 1.0f / _screenWidth;
        oneOverScreenHeight = 1.0f / _screenHeight;

        if (iPhoneX == true)
        {
            rectTrans = GetComponent<RectTransform>();

            Canvas rootCanvas = GetComponentInParent<Canvas>();

            CanvasScaler scaler = rootCanvas.transform.GetComponent<CanvasScaler>();

            Vector2 refRes = scaler.referenceResolution;

            if (isLandscape)
            {
                // With the default paddings, the long axis shrinks by 130 and shifts by (50 - 80)
                // × 0.5 = -15; for a rect stretched to its parent with a centered pivot, that
                // leaves a 50-unit inset on one end and 80 on the other.
                rectTrans.sizeDelta = new Vector2(-(eyebrowPadding + footerPadding), 0);
                rectTrans.anchoredPosition = new Vector3(((footerPadding - eyebrowPadding) * 0.5f), 0, 0);
                scaler.matchWidthOrHeight = 1;
                // Reference resolution is turned so its larger side is x in landscape; for
                // example, (1080, 1920) becomes (1920, 1080).
                scaler.referenceResolution = (refRes.x > refRes.y) ? new Vector2(refRes.x, refRes.y) : new Vector2(refRes.y, refRes.x);
            }
            else
            {
                rectTrans.sizeDelta = new Vector2(0, -(eyebrowPadding + footerPadding));
                rectTrans.anchoredPosition = new Vector3(0, ((footerPadding - eyebrowPadding) * 0.5f), 0);
                scaler.matchWidthOrHeight = 0;
                scaler.referenceResolution = (refRes.x < refRes.y) ? new Vector2(refRes.x, refRes.y) : new Vector2(refRes.y, refRes.x);
            }
        }
    }

    public static bool IsPosInSafeZone(Vector3 _screenPos)
    {
        if (!iPhoneX)
        {
            // On screens not flagged as tall, every position counts as safe.
            return true;
        }

        float x = (_screenPos.x * oneOverScreenWidth);
        float y = (_screenPos.y * oneOverScreenHeight);

        if (isLandscape)
        {
            // In landscape the top and bottom margin applies to x; on a 2436-wide screen, x = 80
            // gives 0.033, which is under 0.04 and so falls outside.
            return (x > safeMarginTopBottom && x < (1 - safeMarginTopBottom) && y > safeMarginLeftRight && y < (1 - safeMarginLeftRight));
        }
        else
        {
            return (x > safeMarginLeftRight && x < (1 - safeMarginLeftRight) && y > safeMarginTopBottom && y < (1 - safeMarginTopBottom));
        }
    }
}
