/*
 * Static screen helpers: IsLowEnd returns true unconditionally, SetResolution scales the current
 * size, and DownRes picks a target dpi and converts it to a resolution using the physical
 * diagonal.
 */
using UnityEngine;

public class LowEndDevice : MonoBehaviour
{
    public static bool IsLowEnd()
    {
        return true;
    }

    public static void SetResolution(float _multiplier)
    {
        Screen.SetResolution((int)(Screen.width * _multiplier), (int)(Screen.height * _multiplier), true, 60);
    }

    public static void DownRes()
    {
        // Screens below 300 dpi target 140 dpi; denser screens target 280.
        Vector2 resolution = DpiToResolution(Screen.dpi < 300 ? 140 : 280);

        Screen.SetResolution((int)resolution.x, (int)resolution.y, true, 60);
        
    }
    
    public static float PhysicalScreenSize
    {
        get
        {
            // Gives the diagonal in inches: a 1080 by 1920 screen at 440 dpi has a 2202.9-pixel
            // diagonal, about 5.0 inches.
            return Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
        }
    }

    public static Vector2 DpiToResolution(float dpi)
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        // Width in inches is diagonal × aspect / √(aspect² + 1), multiplied by dpi; for that
        // screen at 280 dpi this gives about 687 by 1222 pixels.
        float xRes = dpi * aspectRatio * PhysicalScreenSize / Mathf.Sqrt(aspectRatio * aspectRatio + 1f);
        float yRes = xRes / aspectRatio;

        return new Vector2(xRes, yRes);
    }
        
    public static float DpiFromResolution(Vector2 resolution,float screenSize)
    {
        // Inverse of PhysicalScreenSize: the diagonal in pixels divided by the size in inches.
        return Mathf.Sqrt(resolution.x * resolution.x + resolution.y * resolution.y) / screenSize;
    }
}
