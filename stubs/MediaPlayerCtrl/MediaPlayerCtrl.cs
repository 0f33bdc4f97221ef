// Stand-in for MediaPlayerCtrl (Easy Movie Texture video player plug-in, a renderer): loading, playback clock and callbacks.
using System.Collections.Generic;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    /// <summary>
    /// Unlike Easy Movie Texture, there is no PAUSED state here and no Pause method.
    /// </summary>
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        STOPPED,
        ERROR
    }

    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_UNKNOWN,
        MEDIA_ERROR_IO,
        MEDIA_ERROR_MALFORMED,
        MEDIA_ERROR_UNSUPPORTED,
        MEDIA_ERROR_TIMED_OUT
    }

    public delegate void VideoReady();
    public delegate void VideoEnd();
    public delegate void VideoFirstFrameReady();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    // Host side: clip lengths in milliseconds by file name; a file not listed has an unknown length (0).
    public static Dictionary<string, int> DurationsMs = new Dictionary<string, int>();
    // Host side: how many frames a loaded file takes to become ready (a real decoder takes some).
    public static int LoadFrames = 1;

    public string m_strFileName;
    public bool m_bAutoPlay = true;

    public VideoReady OnReady;
    public VideoEnd OnEnd;
    public VideoFirstFrameReady OnVideoFirstFrameReady;
    public VideoError OnVideoError;

    private MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    private bool loading;
    private int loadFrame;
    private bool playRequested;
    private float positionMs;

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        state = MEDIAPLAYER_STATE.NOT_READY;
        loading = true;
        loadFrame = Time.frameCount;
        playRequested = false;
        positionMs = 0f;
    }

    public void Play()
    {
        if (loading)
        {
            playRequested = true;
        }
        else if (state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR)
        {
            if (state == MEDIAPLAYER_STATE.END)
            {
                positionMs = 0f;
            }
            state = MEDIAPLAYER_STATE.PLAYING;
        }
    }

    public void Stop()
    {
        playRequested = false;
        if (state == MEDIAPLAYER_STATE.PLAYING)
        {
            state = MEDIAPLAYER_STATE.STOPPED;
        }
    }

    public void UnLoad()
    {
        loading = false;
        playRequested = false;
        positionMs = 0f;
        state = MEDIAPLAYER_STATE.NOT_READY;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    public int GetSeekPosition()
    {
        return (int)positionMs;
    }

    public int GetDuration()
    {
        int duration;
        if (state == MEDIAPLAYER_STATE.NOT_READY || state == MEDIAPLAYER_STATE.ERROR || m_strFileName == null
            || !DurationsMs.TryGetValue(m_strFileName, out duration))
        {
            return 0;
        }
        return duration;
    }

    // Host side: the decoder failed on the loaded file.
    public void RaiseVideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra)
    {
        loading = false;
        playRequested = false;
        state = MEDIAPLAYER_STATE.ERROR;
        if (OnVideoError != null)
        {
            OnVideoError(errorCode, errorCodeExtra);
        }
    }

    private void Update()
    {
        if (loading)
        {
            // The file becomes ready LoadFrames frames after Load.
            if (Time.frameCount < loadFrame + LoadFrames)
            {
                return;
            }
            loading = false;
            state = MEDIAPLAYER_STATE.READY;
            if (OnReady != null)
            {
                OnReady();
            }
            if (OnVideoFirstFrameReady != null)
            {
                OnVideoFirstFrameReady();
            }
            if ((m_bAutoPlay || playRequested) && state == MEDIAPLAYER_STATE.READY)
            {
                state = MEDIAPLAYER_STATE.PLAYING;
            }
            playRequested = false;
            return;
        }

        if (state != MEDIAPLAYER_STATE.PLAYING)
        {
            return;
        }
        // Only a clock runs here, so no frames are decoded or drawn. A file without a listed
        // duration plays on forever and never reaches END.
        positionMs += Time.deltaTime * 1000f;
        int duration = GetDuration();
        if (duration > 0 && positionMs >= duration)
        {
            positionMs = duration;
            state = MEDIAPLAYER_STATE.END;
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }

    public static void ResetState()
    {
        DurationsMs.Clear();
        LoadFrames = 1;
    }
}
