using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One character of a game built from the loader's parallel lists: id is the 1-based round it
/// appears in, name its code for PrepareSource.SwitchCharacter.
/// </summary>
public class DataCharacter
{
    public int id;
    public string name;
    public Vector3 localPos;
    public List<animationCharacter> listAnimation = new List<animationCharacter>();
}

/// <summary>
/// One animation entry of a character: played when the game reaches its status ("idle",
/// "true", "false", "waiting"). A targetPos of (9999, 9999, 9999) means no move.
/// </summary>
public class animationCharacter
{
    public string status;
    public string action;
    public float scale;
    public Vector3 targetPos;
    public float anpha;
    /// <summary>Game2New: the item map_action that plays this entry.</summary>
    public int mapCharacter;
}
