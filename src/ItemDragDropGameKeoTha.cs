/*
 * Lets a UI item be dragged with the pointer and snaps it back to startPos unless the drop target
 * reports a successful drop. Pressing the item clears PlaceDropGameKeoTha.instance._onDrop, turns
 * off raycast blocking on the transformAns children and starts an endless pulse on PlaceVungChon.
 * OnDrop on the target may then set _onDrop, which OnEndDrag reads to decide whether to tween the
 * item home. Release and end-drag both restore raycast blocking and stop the pulse.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemDragDropGameKeoTha : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public Vector3 startPos;
    private RectTransform rectransform;
    private Canvas canvas;
    private CanvasGroup canvasGroup;
    void Awake()
    {
        rectransform = GetComponent<RectTransform>();
        canvas = FindObjectOfType<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
    }
    public void OnDrag(PointerEventData eventData)
    {
        // While the guide coroutine handle is set, dragging stops it and destroys the Guides
        // object.
        if(GameKeoThaController.instance.cortinHuongDan != null)
        {
            StopCoroutine(GameKeoThaController.instance.cortinHuongDan);
            Destroy(GameKeoThaController.instance.Guides);
        }
        if (GameKeoThaController.instance.CheckKeoItem)
        {
            canvasGroup.alpha = 0.6f;
            // Pointer delta is in screen pixels, so dividing by the canvas scale factor gives
            // canvas units: a delta of (10,0) at scale factor 2 moves the item 5 units.
            rectransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
        }
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        canvasGroup.alpha = 1;
        foreach (Transform child in GameKeoThaController.instance.transformAns)
        {
            child.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        // _onDrop stays false unless OnDrop accepted this item, so a miss or a wrong answer
        // returns it to startPos over 0.2 seconds.
        if (!PlaceDropGameKeoTha.instance._onDrop)
        {
            transform.DOLocalMove(startPos, 0.2f);
        }
        GameKeoThaController.instance.PlaceVungChon.transform.DOKill();
        // DOKill leaves the scale wherever the pulse stopped, so it is set back to 1.
        GameKeoThaController.instance.PlaceVungChon.localScale = new Vector3(1, 1, 1);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        PlaceDropGameKeoTha.instance._onDrop = false;
        foreach (Transform child in GameKeoThaController.instance.transformAns)
        {
            // With raycast blocking off, these items no longer catch the pointer raycast, so the
            // drop zone beneath can receive OnDrop.
            child.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        // SetLoops(-1, Yoyo) scales between 1 and 1.2 until DOKill stops it.
        GameKeoThaController.instance.PlaceVungChon.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetLoops(-1, LoopType.Yoyo);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        foreach (Transform child in GameKeoThaController.instance.transformAns)
        {
            child.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
        GameKeoThaController.instance.PlaceVungChon.transform.DOKill();
        GameKeoThaController.instance.PlaceVungChon.localScale = new Vector3(1, 1, 1);
    }
}
