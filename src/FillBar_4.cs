using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Countdown of the drag-the-piece game: once started it drains over ten seconds, and when it
/// reaches zero it stops, hides the bar and adds one to Counter, which ends the game.
/// </summary>
public class FillBar_4 : MonoBehaviour
{
    [HideInInspector]
    public float timeRemaining;
    private const float timeMax = 10f;

    /// <summary>
    /// How many times the bar has run out; BindingDatasGame4 ends the round at 1.
    /// </summary>
    [HideInInspector]
    public int Counter;

    public GameObject progress;

    /// <summary>
    /// Starts stopped, so nothing drains until SetValueRun(false) is called.
    /// </summary>
    private bool stop = true;

    private void Start()
    {
        SetTimeToMax();
    }

    private void Update()
    {
        if (stop)
        {
            return;
        }

        foreach (Slider slider in progress.GetComponentsInChildren<Slider>(true))
        {
            slider.value = timeRemaining / timeMax;
        }

        if (timeRemaining <= 0)
        {
            // Stopping here counts the run-out once; a restart needs SetTimeToMax first.
            timeRemaining = 0;
            stop = true;
            progress.SetActive(false);
            Counter++;
        }
        else
        {
            timeRemaining -= Time.deltaTime;
        }
    }

    public void SetTimeToMax()
    {
        timeRemaining = timeMax;
    }

    /// <summary>
    /// True stops the bar, false lets it drain.
    /// </summary>
    public void SetValueRun(bool status)
    {
        stop = status;
    }
}
