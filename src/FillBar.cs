/*
 * Keeps a countdown's remaining and maximum time and can report their ratio; on Start it creates a
 * zero-reached event, adds a logging listener to it and refills the remaining time to the maximum.
 */
using UnityEngine;
using UnityEngine.Events;

public class FillBar : MonoBehaviour
{
    UnityEvent onProgressToZero;

    [HideInInspector]
    public float timeRemaining;
    protected float timeMax;
    bool stop = true;

    public GameObject progress;

    // Start is called before the first frame update
    void Start()
    {
        // The event field is private and not serialized, so it starts null and must be created
        // before a listener is added.
        if (onProgressToZero == null)
        {
            onProgressToZero = new UnityEvent();
        }

        //add a listener to the onProgressToZero event
        onProgressToZero.AddListener(OnProgressToZero);

        SetTimeToMax();
    }

    private float CalculateSliderValue()
    {
        // Fraction of time left: 7.5 remaining of 15 gives 0.5; a maximum of 0 gives no finite
        // value.
        return timeRemaining / timeMax;
    }

    public void SetTimeToMax()
    {
        timeRemaining = timeMax;
    }

    public void SetValueRun(bool status)
    {
        stop = status;
    }

    private void OnProgressToZero()
    {
        Debug.Log("");
    }
}
