/*
 * Acts as the drop zone and registers itself in the static instance, where the last one to run
 * Awake wins. A drop shows LopPhu, stops the zone's pulse and records the dragged item's sibling
 * index. If the item's first child holds the text "True", the item is moved onto the zone, its
 * Image is hidden, the true sound is restarted and _onDrop is set so the item is not snapped back.
 * Otherwise the false sound is restarted and checkNuaDiem is set.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlaceDropGameKeoTha : MonoBehaviour, IDropHandler
{
    public static PlaceDropGameKeoTha instance;
    public bool _onDrop;
    public int voiceSTT;
    private void Awake()
    {
        instance = this;
    }
    public void OnDrop(PointerEventData eventData)
    {
        GameKeoThaController.instance.LopPhu.SetActive(true);
        GameKeoThaController.instance.PlaceVungChon.localScale = new Vector3(1, 1, 1);
        GameKeoThaController.instance.PlaceVungChon.transform.DOKill();
        if (eventData.pointerDrag != null)
        {
            voiceSTT = eventData.pointerDrag.gameObject.transform.GetSiblingIndex();
        }
        // The dragged object must have a first child with a Text component, or this lookup fails.
        if (eventData.pointerDrag != null && eventData.pointerDrag.gameObject.transform.GetChild(0).GetComponent<Text>().text == "True")
        {
            // Copies the zone's anchored position onto the item, placing it over the zone when
            // both share the same parent and anchors.
            eventData.pointerDrag.GetComponent<RectTransform>().anchoredPosition = GetComponent<RectTransform>().anchoredPosition;
            eventData.pointerDrag.GetComponent<Image>().enabled = false;
            // Any earlier true-sound coroutine is stopped before the handle is replaced, so only
            // the newest one keeps running.
            if (GameKeoThaController.instance.cortinTrueSound != null)
            {
                StopCoroutine(GameKeoThaController.instance.cortinTrueSound);
            }
            GameKeoThaController.instance.cortinTrueSound = StartCoroutine(GameKeoThaController.SoundTrue(GameKeoThaController.instance.cauHoiHienTai));
            _onDrop = true;
        }
        else
        {
            if (GameKeoThaController.instance.cortinFalseSound != null)
            {
                StopCoroutine(GameKeoThaController.instance.cortinFalseSound);
            }
            GameKeoThaController.instance.cortinFalseSound = StartCoroutine(GameKeoThaController.SoundFalse(GameKeoThaController.instance.cauHoiHienTai));
            // Any wrong drop marks the question for reduced score; the next round clears the flag.
            GameKeoThaController.instance.checkNuaDiem = true;
        }
    }
}
