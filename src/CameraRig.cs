/*
 * Keeps a camera rig following the player and eases the child camera's local pose between
 * standard, boss and death presets. Every frame, Update copies the player's node position into
 * targetPos, and LateUpdate smooth-damps the parent transform toward it. The parent therefore
 * handles following, while coroutines move only the child camera's local position and rotation.
 * GoToNormalPos and GoToBossPos record their end preset, which GoToDeathPos later uses as its
 * start. ResetCamera stops any running tweens and snaps everything back to the standard pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraRig : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to wake; later instances leave it unchanged and stay alive.
    /// </summary>
    public static CameraRig Instance; 

    // Camera Position and rotation
    [Header("Camera")]
    [SerializeField] public Camera followCam;
    [SerializeField] private Transform cameraParent;

    // Camera position offsets
    [Header("Camera Offset")]
    [SerializeField] private Vector3 standardCameraPos;
    [SerializeField] private Vector3 standardCameraRotation;

    [SerializeField] private Vector3 bossCameraPos;
    [SerializeField] private Vector3 bossCameraRotation;

    [SerializeField] private Vector3 deathCameraPos;
    [SerializeField] private Vector3 deathCameraRotation;

    /// <summary>
    /// The preset the last transition or reset aimed at; only GoToDeathPos reads it.
    /// </summary>
    private Vector3 currentCameraPos = Vector3.zero;
    private Vector3 currentCameraRot = Vector3.zero;

    private Vector3 targetPos;
    /// <summary>
    /// SmoothDamp's running velocity, carried from frame to frame through ref.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    // Speed of camera transitioning to new positions
    [Header("Camera Timings")]
    [SerializeField] private float timeToReturnToNormal = 2f;

    [SerializeField] private float timeToBossPos = 2f;

    [SerializeField] private float timeToDeathPos = .75f;


    

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Replaces the serialized standard pose with the camera's pose at startup, so inspector
        // values for these two fields have no effect.
        standardCameraPos = followCam.transform.localPosition;
        standardCameraRotation = followCam.transform.localRotation.eulerAngles;
    }

    void Update()
    {
        SetTargetPosition(Player.Instance.GetNodePositon());
    }

    void LateUpdate()
    {
        Vector3 tmpPos = cameraParent.transform.position;
        // Smooth time is a fixed 0.05 seconds and does not use the timing fields below.
        tmpPos = Vector3.SmoothDamp(tmpPos, targetPos, ref velocity, 0.05f);
        cameraParent.transform.position = tmpPos;
    }

    public void ResetCameraOffset()
    {
        followCam.transform.localPosition = standardCameraPos;
    }

    public void GoToNormalPos()
    {
        // Always starts from the boss preset, not from wherever the camera currently is.
        StartCoroutine(MoveCameraToPosition(bossCameraPos, standardCameraPos, timeToReturnToNormal));
        StartCoroutine(MoveCameraToRotation(Quaternion.Euler(bossCameraRotation), Quaternion.Euler(standardCameraRotation), timeToReturnToNormal));

        currentCameraPos = standardCameraPos;
        currentCameraRot = standardCameraRotation;
    }

    public void GoToBossPos()
    {
        StartCoroutine(MoveCameraToPosition(standardCameraPos, bossCameraPos, timeToBossPos));
        StartCoroutine(MoveCameraToRotation(Quaternion.Euler(standardCameraRotation), Quaternion.Euler(bossCameraRotation), timeToBossPos));

        currentCameraPos = bossCameraPos;
        currentCameraRot = bossCameraRotation;
    }

    public void GoToDeathPos()
    {
        // Starts from the last transition target, not the live pose; before any transition or
        // reset that is zero. A transition still running is stopped so it cannot overwrite this one.
        StopAllCoroutines();
        StartCoroutine(MoveCameraToPosition(currentCameraPos, deathCameraPos, timeToDeathPos));
        StartCoroutine(MoveCameraToRotation(Quaternion.Euler(currentCameraRot), Quaternion.Euler(deathCameraRotation), timeToDeathPos));
    }

    /// <summary>
    /// Linear tween with alpha equal to elapsed time over duration. With duration 2 and deltaTime
    /// 0.5, alpha goes 0.25, 0.5, 0.75, 1, then 1.25. Vector3.Lerp clamps that last value to 1, so
    /// the camera ends exactly at _to.
    /// </summary>
    IEnumerator MoveCameraToPosition(Vector3 _from, Vector3 _to, float _time)
    {
        float duration = _time;
        float timeLeft = duration;

        while(timeLeft >= 0)
        {
            timeLeft -= Time.deltaTime;
            followCam.transform.localPosition = Vector3.Lerp(_from, _to, ( duration - timeLeft ) / duration);
            yield return null;
        }
    }

    IEnumerator MoveCameraToPosition_Elastic(Vector3 _from, Vector3 _to, float _time)
    {
        float duration = _time;
        float timeLeft = duration;
        float alpha;

        while(timeLeft >= 0)
        {
            timeLeft -= Time.deltaTime;
            // Uses the same timing as MoveCameraToPosition, with the alpha shaped by EaseOutBack.
            alpha = EasingFunction.EaseOutBack(0, 1, (duration - timeLeft) / duration);
            followCam.transform.localPosition = Vector3.Lerp(_from, _to, alpha);
            yield return null;
        }
    }

    IEnumerator MoveCameraToRotation(Quaternion _from, Quaternion _to, float _time)
    {
        float duration = _time;
        float timeLeft = duration;

        while(timeLeft >= 0)
        {
            timeLeft -= Time.deltaTime;
            // Quaternion.Lerp also clamps t, so the final overshooting frame lands on _to.
            followCam.transform.localRotation = Quaternion.Lerp(_from, _to, ( duration - timeLeft) /duration );
            yield return null;
        }
    }

    public void ResetCamera()
    {
        // Stopping the tweens first keeps them from overwriting the snapped pose on the next
        // frame.
        StopAllCoroutines();

        // After this, LateUpdate damps the parent back toward targetPos over the following frames.
        cameraParent.localPosition = Vector3.zero;
        followCam.transform.localPosition = standardCameraPos;
        followCam.transform.localRotation = Quaternion.Euler(standardCameraRotation);

        currentCameraPos = standardCameraPos;
        currentCameraRot = standardCameraRotation;
    }

    public void SetTargetPosition(Vector3 _targetPos)
    {
        // Update calls this every frame, so the last value set before LateUpdate is the one used.
        targetPos = _targetPos;
    }
}
