using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// The video exercise (platform 7): plays the exercise's downloaded video
/// (listGameVideo[id].pathVideoLocal of the loader that prepared it) and moves on with NextStep
/// when the video ends. Its point, 100, is recorded by the loader.
/// </summary>
public class VideoGame : MonoBehaviour
{
    public int gameId;
    public VideoPlayer videoPlayer;

    private bool isEnd;
    /// <summary>True when the video came from LoadSingleGame (the GamePlay scene).</summary>
    private bool fromSingleGame;

    private void Start()
    {
        GameVideo gameVideo = GetGameVideo();
        if (gameVideo == null || string.IsNullOrEmpty(gameVideo.pathVideoLocal))
        {
            // Nothing to play: the part goes on rather than waiting on a blank screen.
            Debug.Log("No video for game " + gameId);
            EndVideo();
            return;
        }

        videoPlayer.loopPointReached += OnVideoEnd;
        videoPlayer.isLooping = false;
        videoPlayer.url = gameVideo.pathVideoLocal;
        videoPlayer.Play();
    }

    private void OnDisable()
    {
        if (videoPlayer != null && videoPlayer.isPlaying)
        {
            videoPlayer.Stop();
        }
    }

    private void OnDestroy()
    {
        if (videoPlayer != null)
        {
            videoPlayer.loopPointReached -= OnVideoEnd;
        }
    }

    private void OnVideoEnd(VideoPlayer source)
    {
        EndVideo();
    }

    /// <summary>
    /// Moves on once, through the loader that holds this game's video.
    /// </summary>
    private void EndVideo()
    {
        if (isEnd)
        {
            return;
        }
        isEnd = true;
        videoPlayer.loopPointReached -= OnVideoEnd;

        if (!fromSingleGame && PrepareSource.instance != null)
        {
            PrepareSource.instance.NextStep();
        }
        else if (LoadSingleGame.instance != null)
        {
            LoadSingleGame.instance.NextStep();
        }
    }

    private GameVideo GetGameVideo()
    {
        string key = gameId.ToString();
        if (PrepareSource.instance != null && PrepareSource.instance.listGameVideo.TryGetValue(key, out GameVideo video))
        {
            return video;
        }
        if (LoadSingleGame.instance != null && LoadSingleGame.instance.listGameVideo != null
            && LoadSingleGame.instance.listGameVideo.TryGetValue(key, out video))
        {
            fromSingleGame = true;
            return video;
        }
        return null;
    }
}
