using UnityEngine;

/// <summary>
/// On the Game 4 piece prefab: the child that shows the piece's letter.
/// </summary>
public class PrefControl : MonoBehaviour
{
    public GameObject partLetter;
}
