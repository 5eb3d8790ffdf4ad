/*
 * Runs a 10-second countdown shown on two sliders. While stop is false, Update writes
 * timeRemaining / timeMax to the Slider on each of the first two children of progress, then
 * subtracts the frame time; for example, 5 s left gives 0.5. When time reaches zero it invokes
 * onProgressToZero, which calls controller.BindFromOtherScript, and then stops and hides progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillBar_12 : MonoBehaviour
{
    [HideInInspector]
    public float timeRemaining;
    private const float timeMax = 10f;
    public BindingDatasGame12 controller;
    UnityEngine.Events.UnityEvent onProgressToZero;

    private void Start()
    {
        if (onProgressToZero == null)
        {
            onProgressToZero = new UnityEngine.Events.UnityEvent();
        }
        onProgressToZero.AddListener(OnProgressToZero);
        SetTimeToMax();
    }

    private bool stop = true;

    private void Update()
    {
        if(!stop)
        {
            progress.transform.GetChild(0).GetComponent<Slider>().value = CalculateSliderValue();
            progress.transform.GetChild(1).GetComponent<Slider>().value = CalculateSliderValue();
            if (timeRemaining <= 0)
            {
                timeRemaining = 0;
                onProgressToZero.Invoke();
                stop = true;
                progress.SetActive(false);
            }
            else if (timeRemaining > 0)
            {
                timeRemaining -= Time.deltaTime;
            }
        }
    }

    private float CalculateSliderValue()
    {
        return timeRemaining / timeMax;
    }

    public void SetTimeToMax()
    {
        timeRemaining = timeMax;
    }

    /// <summary>
    /// The argument is the stop flag itself: false starts or resumes the countdown and true pauses
    /// it.
    /// </summary>
    public void SetValueRun(bool status)
    {
        stop = status;
    }

    private void OnProgressToZero()
    {
        controller.BindFromOtherScript();
    }

    public GameObject progress;
}
