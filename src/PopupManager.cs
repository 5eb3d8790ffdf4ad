/*
 * Lazily created dialog singleton. Instance finds an existing PopupManager or instantiates one
 * from resources under the object tagged PopupRoot. The static PopUpDialog picks either the OK or
 * the Yes/No object, writes the text and title into every linked label, and stores the callbacks.
 * DismissDialog later runs the matching callback and hides everything. The static showingDialog
 * flag is shared by both calls, and isShuttingDown stops new instances from being created while
 * the application quits.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    private static PopupManager _instance;
    public static bool isShuttingDown;

    public static PopupManager Instance
    {
        get
        {
            if (_instance == null && !isShuttingDown)
            {
                _instance = FindObjectOfType<PopupManager>();
                if (!_instance)
                {
                    // Needs a resource named PopupManager and an active object tagged PopupRoot;
                    // without the tag, FindGameObjectWithTag returns null and reading its
                    // transform throws.
                    GameObject popupManager = (GameObject)Instantiate(Resources.Load("PopupManager"), GameObject.FindGameObjectWithTag("PopupRoot").transform);
                    popupManager.name = "PopupManager";
                    _instance = popupManager.GetComponent<PopupManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// These fields are hidden from the Inspector but still serialized, so their values come from
    /// the saved prefab or scene data.
    /// </summary>
    [HideInInspector]
    public GameObject okDialogObject;
    [HideInInspector]
    public TMP_Text okLabel;
    [HideInInspector]
    public GameObject yesNoDialogObject;
    [HideInInspector]
    public TMP_Text yesLabel;
    [HideInInspector]
    public TMP_Text noLabel;
    [HideInInspector]
    public TMP_Text[] dialogText;
    [HideInInspector]
    public TMP_Text[] dialogTitle;
    [HideInInspector]
    public GameObject background;
    [HideInInspector]
    public dialogAnswer okAnswer;
    [HideInInspector]
    public dialogAnswer noAnswer;

    public static bool showingDialog;

    public delegate void dialogAnswer();

    public enum DialogType
    {
        OkDialog,
        YesNoDialog
    }

    private void OnApplicationQuit()
    {
        isShuttingDown = true;
    }

    /// <summary>
    /// Keeps the first instance and destroys any later duplicate, so only one manager survives.
    /// </summary>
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

    //Function used to set up dialog and open it
    public static void PopUpDialog(string _title, string _text, string _okText = "OK", string _yesText = "Yes", string _noText = "No", DialogType _desiredDialog = DialogType.OkDialog, dialogAnswer _dialogAnswer = null, dialogAnswer _dialogNegativeAnswer = null)
    {
        Instance.background.SetActive(true);

        // Only the Yes/No object is hidden here, but the switch below sets both dialog objects for
        // either type.
        if (showingDialog) //If another dialog is open, close it
            Instance.yesNoDialogObject.SetActive(false);
        showingDialog = true;

        //Determine what objects we want to open
        switch (_desiredDialog)
        {
            case DialogType.OkDialog:
                Instance.okLabel.text = _okText;
                Instance.okDialogObject.SetActive(true);
                Instance.yesNoDialogObject.SetActive(false);
                break;
            case DialogType.YesNoDialog:
                Instance.yesLabel.text = _yesText;
                Instance.noLabel.text = _noText;
                Instance.okDialogObject.SetActive(false);
                Instance.yesNoDialogObject.SetActive(true);
                break;
        }

        // Set up the text
        foreach (TMP_Text dialog in Instance.dialogText)
        {
            dialog.text = _text;
        }

        // Set up the title text
        foreach (TMP_Text dialog in Instance.dialogTitle)
        {
            dialog.text = _title;
        }

        // Save the delegate if we have one
        Instance.okAnswer = _dialogAnswer;
        // Both callbacks are overwritten on every call, so passing null clears a callback left by
        // an earlier dialog.
        Instance.noAnswer = _dialogNegativeAnswer;
    }

    //This is a general function for dismissing the dialog
    public void DismissDialog(bool _answer)
    {
        // Yes or OK runs okAnswer if one was stored.
        if (_answer)
        {
            if (okAnswer != null)
            {
                okAnswer();
            }
        }
        else
        {
            // A negative answer with no stored negative callback destroys the whole manager.
            // Destroy takes effect at the end of the frame, so the lines below still run, and the
            // next Instance access finds or instantiates a fresh manager.
            if (Instance.noAnswer == null)
            {
                Destroy(gameObject);
            }
            else
            {
                if (noAnswer != null)
                {
                    noAnswer();
                }
            }
        }

        okDialogObject.SetActive(false);
        yesNoDialogObject.SetActive(false);
        background.SetActive(false);

        // Clearing the shared flag lets the next PopUpDialog skip hiding a previous Yes/No dialog.
        showingDialog = false;
    }

    //Separate function, hide all dialog objects
    public void HideAll()
    {
        // Hides the same objects as DismissDialog but runs no callback and never destroys the
        // manager.
        okDialogObject.SetActive(false);
        yesNoDialogObject.SetActive(false);
        background.SetActive(false);

        showingDialog = false;
    }
}
