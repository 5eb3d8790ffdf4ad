/*
 * Plain data holders with no behaviour. The three detail classes each pair a resourceName with a
 * loaded asset, or a URL for video, and an isDownloadDone flag. ResourceGame groups lists of these
 * by string key. GameDataPool holds dictionaries of game definitions and per-game assets, each
 * keyed by string. None of the collections are created here, so every dictionary stays null until
 * something else assigns it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Video_Details
{
    public string resourceName { get; set; }
    public string url_Video { get; set; }
    public bool isDownloadDone { get; set; }
}

public class Audio_Details
{
    public string resourceName { get; set; }

    public AudioClip audio { get; set; }

    public bool isDownloadDone { get; set; }
}

public class Sprite_Details
{
    public string resourceName { get; set; }
    public Sprite sprite { get; set; }
    public bool isDownloadDone { get; set; }
}

public class ResourceGame
{
    public Dictionary<string, List<Sprite_Details>> allSprite { get; set; }
    public Dictionary<string, List<Audio_Details>> allAudio { get; set; }
    public Dictionary<string, List<Video_Details>> allVideo { get; set; }
}

public class GameDataPool
{
    public Dictionary<string, GameVietChu> listGameVietChu;

    public Dictionary<string, Game2New> listGame2New;

    public Dictionary<string, GameKeoTha> listGameKeoTha;

    public Dictionary<string, GameKeoThaNew> listGameKeoThaNew;

    public Dictionary<string, GameSpeech> listGameSpeech;

    public Dictionary<string, GameVideo> listGameVideo;

    public Dictionary<string, GameSpeechLoai2> listGameSpeechLoai2;

    /// <summary>
    /// Static, so a single map is shared by every GameDataPool instance and can be reached without
    /// one; it starts out null.
    /// </summary>
    public static Dictionary<string, ResourceGame> resources { get; set; }

    /// <summary>
    /// The Game 1, 2, 4 and 12 groups repeat the same three shapes: sprite lists, AudioClip lists
    /// and string lists, each keyed by string.
    /// </summary>
    [Header("Game 1")]
    public Dictionary<string, List<Sprite>> allSprite;

    public Dictionary<string, List<AudioClip>> allAudioClip;

    public Dictionary<string, List<string>> clip_PLA1;

    [Header("Game 2")]
    public Dictionary<string, List<Sprite>> allSprite_2;

    public Dictionary<string, List<AudioClip>> allAudioClip_2;

    public Dictionary<string, List<string>> clip_PLA2;

    [Header("Game 4")]
    public Dictionary<string, List<Sprite>> allSprite_4;
    public Dictionary<string, List<AudioClip>> allAudioClip_4;
    public Dictionary<string, List<string>> clip_PLA4;

    [Header("Game 12")]
    public Dictionary<string, List<Sprite>> allSprite_12;
    public Dictionary<string, List<AudioClip>> allAudioClip_12;
    public Dictionary<string, List<string>> clip_PLA12;

}
