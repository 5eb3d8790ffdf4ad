/*
 * Lazily created loading-spinner singleton, built the same way as PopupManager but from the
 * CircleLoading resource under the object tagged PopupRoot. The two static methods only toggle the
 * load object on and off.
 */
using UnityEngine;

public class WaitingCycle : MonoBehaviour
{
    private static WaitingCycle _instance;
    /// <summary>
    /// Set on quit so the Instance getter stops finding or creating spinners during teardown, when
    /// it returns null instead.
    /// </summary>
    public static bool isShuttingDown;

    public static WaitingCycle Instance
    {
        get
        {
            if (_instance == null && !isShuttingDown)
            {
                _instance = FindObjectOfType<WaitingCycle>();
                if (!_instance)
                {
                    GameObject circleLoading = (GameObject)Instantiate(Resources.Load("CircleLoading"), GameObject.FindGameObjectWithTag("PopupRoot").transform);
                    circleLoading.name = "CircleLoading";
                    // Moving it to last sibling draws the spinner above the other UI under
                    // PopupRoot.
                    circleLoading.transform.SetAsLastSibling();
                    _instance = circleLoading.GetComponent<WaitingCycle>();
                }
            }
            return _instance;
        }
    }

    [HideInInspector]
    public GameObject load;

    private void OnApplicationQuit()
    {
        isShuttingDown = true;
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }
    }

    public static void WaitingForResponse()
    {
        // Calls are not counted: when requests overlap, a single HideCycle hides the spinner even
        // while other requests are still waiting.
        Instance.load.SetActive(true);
    }

    public static void HideCycle()
    {
        Instance.load.SetActive(false);
    }
}
