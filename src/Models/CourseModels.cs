using System.Collections.Generic;

/// <summary>The level list (product): one entry per level of the course.</summary>
[System.Serializable]
public class DataHome
{
    public List<LevelItem> data;
}

[System.Serializable]
public class LevelItem
{
    /// <summary>The number of words the level teaches, as text.</summary>
    public string vocabulary;
}

/// <summary>A level's units, each with its lessons (level).</summary>
[System.Serializable]
public class DataUnit
{
    public List<UnitInfo> data;
}

[System.Serializable]
public class UnitInfo
{
    public int id;
    public string name;
    public string description;
    public List<LessonInfo> lessons;
}

[System.Serializable]
public class LessonInfo
{
    public int id;
    public string name;
    public string description;
    public string lesson_code;
    public string sticker;
}

/// <summary>A lesson's parts (lesson).</summary>
[System.Serializable]
public class DataPart
{
    public List<PartInfo> data;
}

[System.Serializable]
public class PartInfo
{
    public int id;
    public string name;
    public string part_code;
}

/// <summary>The games of one part, in play order (part).</summary>
[System.Serializable]
public class DataPartDetail
{
    public List<GameItem> games;
}

[System.Serializable]
public class GameItem
{
    public int id;
    public int platformId;
}
