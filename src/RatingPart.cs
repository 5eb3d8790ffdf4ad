/*
 * Once in Start, tweens this object's local Y to toObject's local Y over duration seconds after
 * delay seconds; X and Z are left as they are.
 */
using UnityEngine;
using DG.Tweening;

public class RatingPart : MonoBehaviour
{
    public Transform toObject;
    public float duration, delay;
    void Start()
    {
        transform.DOLocalMoveY(toObject.localPosition.y, duration).SetDelay(delay);
    }
}
