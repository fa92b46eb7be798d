// Stand-in for Easy Movie Texture's MediaPlayerCtrl (third-party video plugin), written for this project: no
// decoding. Load(path) opens the file ("file://" prefix allowed); when it exists, OnVideoFirstFrameReady is raised
// on the next frame (the component must be active to get its Update, as with the plugin) and the video plays
// (m_bAutoPlay). A missing file logs a warning.
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

    public delegate void VideoFirstFrameReady();

    public string m_strFileName = "";
    public bool m_bLoop;
    public bool m_bAutoPlay = true;

    [System.NonSerialized] public VideoFirstFrameReady OnVideoFirstFrameReady;

    private MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    private bool firstFramePending;

    public void Load(string _path)
    {
        m_strFileName = _path ?? "";
        string file = m_strFileName.StartsWith("file://") ? m_strFileName.Substring("file://".Length) : m_strFileName;
        if (File.Exists(file))
        {
            state = MEDIAPLAYER_STATE.READY;
            firstFramePending = true;
        }
        else
        {
            state = MEDIAPLAYER_STATE.ERROR;
            firstFramePending = false;
            Debug.LogWarning("MediaPlayerCtrl: cannot open " + m_strFileName);
        }
    }

    public void Play()
    {
        if (state == MEDIAPLAYER_STATE.READY || state == MEDIAPLAYER_STATE.PAUSED || state == MEDIAPLAYER_STATE.STOPPED || state == MEDIAPLAYER_STATE.END)
            state = MEDIAPLAYER_STATE.PLAYING;
    }

    private void Update()
    {
        if (!firstFramePending) return;
        firstFramePending = false;
        if (m_bAutoPlay) Play();
        OnVideoFirstFrameReady?.Invoke();
    }
}
