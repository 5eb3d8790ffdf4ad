/*
 * Stores a spawned item's answer string and its character-animation key, which the controller sets
 * and reads.
 */
using DG.Tweening;
using UnityEngine;

public class ItemGame2New : MonoBehaviour
{
    public string value;
    public int mapAction;
}
