using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Writes a download straight to a file through the request's 64 KB buffer, so a video is never
/// held in memory as a whole. The file is opened when the handler is made; the caller creates the
/// folder first. When the body is complete the file is counted in the loader that was running
/// when the download started (PrepareSource or LoadSingleGame), and a video (.mp4) is recorded:
/// in that loader's listGameVideo, under PlayerPrefs "pathVideo"+id, and as kept on the device,
/// by the PlayerPrefs "Video"+id flag for the VideoGame1 set or by HomeManager.keyLoadVideo
/// otherwise. Cancel, which the callers use after a failed request, deletes the file and takes
/// all of that back.
/// </summary>
public class ToFileDownloadHandler : DownloadHandlerScript
{
    private readonly string filePath;
    private readonly string id;
    private readonly bool isVideoGame1;
    private readonly bool isVideoInGame;
    private readonly PrepareSource prepareSource;
    private readonly LoadSingleGame loadSingleGame;
    private FileStream fileStream;
    private ulong received;
    private bool completed;
    private bool counted;
    private bool keyLoadVideoSet;

    /// <param name="buffer">The chunk buffer (64 KB at every caller).</param>
    /// <param name="filePath">The file written; an older file there is replaced.</param>
    /// <param name="id">The exercise id (or the audio file name) the file belongs to.</param>
    /// <param name="isVideoGame1">A video of the VideoGame1 set (516 to 519), kept by the
    /// "Video"+id flag instead of keyLoadVideo.</param>
    /// <param name="isVideoInGame">The file belongs to a game's screen (a background video or a
    /// speech prompt) rather than being a video exercise of its own.</param>
    public ToFileDownloadHandler(byte[] buffer, string filePath, string id, bool isVideoGame1, bool isVideoInGame)
        : base(buffer)
    {
        this.filePath = filePath;
        this.id = id;
        this.isVideoGame1 = isVideoGame1;
        this.isVideoInGame = isVideoInGame;

        // Only one loader runs at a time: LoadSingleGame in GamePlay, PrepareSource in Home. A
        // download started by neither (APIRequest's early video) is counted nowhere.
        if (LoadSingleGame.instance != null)
        {
            loadSingleGame = LoadSingleGame.instance;
        }
        else if (PrepareSource.instance != null)
        {
            prepareSource = PrepareSource.instance;
        }

        fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
    }

    private bool IsVideo
    {
        get { return string.Equals(Path.GetExtension(filePath), ".mp4", StringComparison.OrdinalIgnoreCase); }
    }

    protected override bool ReceiveData(byte[] data, int dataLength)
    {
        if (fileStream == null || data == null || dataLength < 1)
        {
            return false;
        }

        fileStream.Write(data, 0, dataLength);
        received += (ulong)dataLength;
        return true;
    }

    protected override void CompleteContent()
    {
        CloseFile();
        if (completed)
        {
            return;
        }
        completed = true;
        Debug.Log("Download done: " + filePath + " (" + received + " bytes" + (isVideoInGame ? ", in game" : "") + ")");

        if (IsVideo)
        {
            RecordVideo();
        }

        if (loadSingleGame != null)
        {
            loadSingleGame.fileLoaded++;
            counted = true;
        }
        else if (prepareSource != null)
        {
            prepareSource.fileLoaded++;
            counted = true;
        }
    }

    /// <summary>
    /// Stops writing and deletes the file. A download that had completed (an error page was
    /// written) is no longer counted or recorded, so the caller's retry counts it once.
    /// </summary>
    public void Cancel()
    {
        CloseFile();
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        if (!completed)
        {
            return;
        }
        completed = false;

        if (counted)
        {
            counted = false;
            if (loadSingleGame != null)
            {
                loadSingleGame.fileLoaded--;
            }
            else if (prepareSource != null)
            {
                prepareSource.fileLoaded--;
            }
        }

        if (IsVideo)
        {
            ForgetVideo();
        }
    }

    public override void Dispose()
    {
        CloseFile();
        base.Dispose();
    }

    private void CloseFile()
    {
        if (fileStream != null)
        {
            fileStream.Flush();
            fileStream.Dispose();
            fileStream = null;
        }
    }

    private void RecordVideo()
    {
        var gameVideo = new GameVideo();
        gameVideo.pathVideoLocal = filePath;
        if (loadSingleGame != null && loadSingleGame.listGameVideo != null)
        {
            loadSingleGame.listGameVideo[id] = gameVideo;
        }
        else if (prepareSource != null)
        {
            prepareSource.listGameVideo[id] = gameVideo;
        }

        // The server path the file came from: APIRequest downloads again only when it changes.
        if (APIRequest.instance != null && APIRequest.instance.dicData.TryGetValue(id, out DataGame dataGame)
            && dataGame != null && dataGame.data != null)
        {
            PlayerPrefs.SetString("pathVideo" + id, dataGame.data.video);
        }

        if (isVideoGame1)
        {
            PlayerPrefs.SetInt("Video" + id, 1);
        }
        else if (HomeManager.instance != null)
        {
            HomeManager.instance.keyLoadVideo[id] = true;
            keyLoadVideoSet = true;
        }
    }

    private void ForgetVideo()
    {
        if (loadSingleGame != null && loadSingleGame.listGameVideo != null)
        {
            loadSingleGame.listGameVideo.Remove(id);
        }
        else if (prepareSource != null)
        {
            prepareSource.listGameVideo.Remove(id);
        }

        PlayerPrefs.DeleteKey("pathVideo" + id);
        if (isVideoGame1)
        {
            PlayerPrefs.DeleteKey("Video" + id);
        }
        else if (keyLoadVideoSet && HomeManager.instance != null)
        {
            // false: the file must be downloaded again.
            HomeManager.instance.keyLoadVideo[id] = false;
            keyLoadVideoSet = false;
        }
    }
}
