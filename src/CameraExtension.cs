/*
 * Finds the camera on the object tagged UICamera and keeps it in a static field; if there is none,
 * it warns and returns Camera.main.
 */
using UnityEngine;


public static class CameraExtension {
    public static Camera uiCamera;
    public static Camera GetUICamera(this Camera camera)
    {
        if (uiCamera != null)
            return uiCamera;

        GameObject cam = GameObject.FindWithTag("UICamera");

        if (cam != null)
        {
            uiCamera = cam.GetComponent<Camera>();

            if (uiCamera != null)
                return uiCamera;
        }

        Debug.LogWarning("Camera tagged 'UICamera' does not exist, tag UI Camera correctly. Returning Main Camera instead.");

        // Nothing is cached on this path, so the tag lookup runs again on every fallback call.
        return Camera.main;
    }
}
