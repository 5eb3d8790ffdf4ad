// Stand-in for the star effect plug-in's starFxController (global namespace): it shows ea stars one
// after another and sets isEnd when the last has appeared. Plain stand-in: each star takes
// starTime seconds of simulated time while the object is active; nothing is drawn. The plug-in
// itself is not rebuilt.
using UnityEngine;

public class starFxController : MonoBehaviour
{
    /// <summary>How many stars to show.</summary>
    public int ea;
    /// <summary>True once every star has appeared.</summary>
    public bool isEnd;
    /// <summary>Seconds each star takes to appear.</summary>
    public float starTime = 0.5f;

    float elapsed;

    void OnEnable()
    {
        elapsed = 0f;
        isEnd = false;
    }

    void Update()
    {
        if (isEnd) return;
        elapsed += Time.deltaTime;
        if (elapsed >= Mathf.Max(0, ea) * starTime) isEnd = true;
    }
}
