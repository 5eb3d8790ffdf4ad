using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen shape and orientation. ratioPotaint is the short side over the long side, so the games
/// widen their items when it is below 0.6 (screens narrower than about 16:9.6).
/// </summary>
public class FullScreen : MonoBehaviour
{
    public static FullScreen instance;
    public CanvasScaler mCanvasScaler;
    public float ratioPotaint;

    private void Awake()
    {
        instance = this;
        ratioPotaint = (float)Mathf.Min(Screen.width, Screen.height) / Mathf.Max(Screen.width, Screen.height);
    }

    /// <summary>
    /// Turns the screen to landscape-left; Loadding waits for Screen.orientation to report it.
    /// With lockRotation the screen stays there, otherwise it may also turn to landscape-right.
    /// </summary>
    public void ShowLandScapeLeft(bool lockRotation)
    {
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = !lockRotation;
        Screen.autorotateToLandscapeRight = !lockRotation;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }
}
