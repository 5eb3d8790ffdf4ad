using System.Collections.Generic;

/// <summary>
/// Score state shared by the picture games while one of them is played: each game resets it
/// when it starts.
/// </summary>
public static class ResultQA
{
    /// <summary>Points summed over the rounds (Game 1, 12) or the game's point (Game 4).</summary>
    public static float point;
    /// <summary>Index of the right answer of the round on screen.</summary>
    public static int res;
    /// <summary>Indexes of the right answers of the round on screen (Game 2).</summary>
    public static List<int> listRes = new List<int>();
    /// <summary>Point of each round, by round index (Game 2).</summary>
    public static List<float> pointPerRound = new List<float>();
}
