using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The extra images of one round (id is the round), with their positions in the same order.
/// </summary>
public class DataSelection
{
    public int id;
    public List<Sprite> image = new List<Sprite>();
    public List<Vector3> localPos = new List<Vector3>();
}
