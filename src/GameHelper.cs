/*
 * Holds inspector-assigned references to hand, circle guide and line renderer objects.
 */
using UnityEngine;

public class GameHelper : MonoBehaviour
{
    public GameObject handPoint;
    public GameObject handGuide;
    public GameObject circleGuide;
    public GameObject lineRenderer;
}
