using DG.Tweening;
using Game_4;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A Game 4 piece, added at run time by BindingDatasGame4. It follows the pointer while dragged;
/// the slot it is dropped on (AnswerPlace) judges it. A piece that was not placed goes back.
/// </summary>
public class Choice : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>Set by the slot when this piece was dropped on its own slot.</summary>
    [HideInInspector] public bool isPlaced;

    private BindingDatasGame4 game;
    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;
    private Vector3 startPos;
    private bool isDragging;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// The game the piece belongs to: the one above it, or the one in the scene when the piece
    /// sits under a root outside the game's hierarchy.
    /// </summary>
    public BindingDatasGame4 Game
    {
        get
        {
            if (game == null)
            {
                game = GetComponentInParent<BindingDatasGame4>();
            }
            if (game == null)
            {
                game = FindObjectOfType<BindingDatasGame4>();
            }
            return game;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = !isPlaced && Game != null;
        if (!isDragging)
        {
            return;
        }

        // Any touch ends the hint: a hint on screen goes, and one still waiting never comes.
        Game.HideHelper();
        Game.CancelCreateHelper();

        startPos = transform.localPosition;
        transform.DOKill();
        transform.SetAsLastSibling();
        // Lets the slot under the pointer receive the drop; the slots wake up for it.
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.8f;
        foreach (GameObject slot in Game.form.rootRes.listRes)
        {
            slot.SetActive(true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }

        Canvas canvas = GetComponentInParent<Canvas>();
        float scale = canvas != null && canvas.scaleFactor > 0 ? canvas.scaleFactor : 1f;
        rectTransform.anchoredPosition += eventData.delta / scale;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }

        isDragging = false;
        canvasGroup.alpha = 1f;
        // A placed piece stays out of the raycasts, so it cannot be dragged again.
        canvasGroup.blocksRaycasts = !isPlaced;
        transform.DOLocalMove(startPos, 0.2f);
    }
}
