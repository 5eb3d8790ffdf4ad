/*
 * Plain serializable shapes of the account-side data exchanged with the server: configuration
 * pairs, banners, packages with campaigns, purchase and share results, profile and last-week
 * statistics, lesson reports, notifications and the point report the app sends. Several replies
 * wrap their payload in a single data field, so the outer class holds only that field and the
 * inner one carries the values. None of the classes hold logic; a serializer fills or reads their
 * public fields by name.
 */
using System.Collections.Generic;

[System.Serializable]
public class DataConfig
{
    public ConfigData data;
}

[System.Serializable]
public class ConfigData
{
    public List<ConfigItem> configs;
}

[System.Serializable]
public class ConfigItem
{
    public string key;
    public string value;
}

/// <summary>A promotional banner, shown between startTime and endTime (milliseconds).</summary>
[System.Serializable]
public class DataBanner
{
    public int context;
    public long startTime;
    public long endTime;
    public string imagePath;
    public string audioPath;
    public int closeTime;
}

[System.Serializable]
public class DataPackage
{
    public List<PackageItem> data;
    /// <summary>
    /// Spelled campain to match the reply's key; correcting the spelling would leave the list
    /// unfilled.
    /// </summary>
    public List<Campaign> campain;
}

[System.Serializable]
public class PackageItem
{
    public long id;
    public string name;
    public long price;
    public string imagePath;
}

[System.Serializable]
public class Campaign
{
    public string name;
    public string description;
    /// <summary>
    /// Snake case here and in DataShareImage, unlike imagePath in PackageItem and DataBanner,
    /// because each field mirrors the key in its own reply.
    /// </summary>
    public string image_path;
    public List<CampaignPolicy> policy;
}

[System.Serializable]
public class CampaignPolicy
{
    public int id;
    public string value;
}

[System.Serializable]
public class BuyPackage
{
    public int resultCode;
    public string message;
}

[System.Serializable]
public class ProfileUser
{
    public ProfileUserData data;
}

[System.Serializable]
public class ProfileUserData
{
    public Statistical profileStatistical;
    public Statistical lastweekStatistical;
    /// <summary>
    /// Per-level figures are keyed by text because JSON object keys are strings; partPoints inside
    /// LevelInfo is keyed the same way.
    /// </summary>
    public Dictionary<string, LevelInfo> levelInfos;
}

[System.Serializable]
public class Statistical
{
    public List<int> lessonFinished;
    public int totalWordLearned;
    public int totalSentenceLearned;
}

[System.Serializable]
public class LevelInfo
{
    public List<int> lessonFinished;
    public int totalWordLearned;
    public float listen;
    public float speak;
    public float read;
    public float write;
    public Dictionary<string, float> partPoints;
}

[System.Serializable]
public class LessonReport
{
    public LessonReportData data;
}

[System.Serializable]
public class LessonReportData
{
    public int rank;
    public int totalWord;
    public int totalSentence;
    public List<ReportLine> listens;
    public List<ReportLine> speaks;
    public List<ReportLine> reads;
    public List<ReportLine> writes;
}

[System.Serializable]
public class ReportLine
{
    public string content;
    public float point;
    public string mp3OfSystem;
}

[System.Serializable]
public class DataShareImage
{
    public int resultCode;
    public string image_path;
}

[System.Serializable]
public class NotifyData
{
    public string image;
    public string content;
    public long time;
    public int type;
    public string url;
}

/// <summary>The points of one part, sent with uppoint: one step per exercise.</summary>
[System.Serializable]
public class UpPoint
{
    public Dictionary<string, StepInfo> steps;
}

[System.Serializable]
public class StepInfo
{
    public float point;
    /// <summary>
    /// Per-round detail sits under the step's overall point, with each round keyed by text and
    /// carrying its own content and point.
    /// </summary>
    public Dictionary<string, InfoPerRound> result;
}

[System.Serializable]
public class InfoPerRound
{
    public string content;
    public float point;
}
