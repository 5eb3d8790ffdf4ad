using UnityEngine;

/// <summary>
/// The repeating home background. ScreenSize fits it to the screen after Loadding's rotation.
/// </summary>
public class BackGroundRepeat : MonoBehaviour
{
    public static BackGroundRepeat instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Sizes the background to the landscape screen: the long side across, the short side up.
    /// </summary>
    public void ScreenSize()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Max(Screen.width, Screen.height), Mathf.Min(Screen.width, Screen.height));
    }
}
