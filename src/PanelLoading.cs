/*
 * Drives the loading screen's animations: one-way moves for the Mo objects, endlessly looping
 * clouds, and a pulsing child on PhiThuyen. Each pointer press spawns a heart at the touch point.
 * Hearts live under one runtime parent that OnDisable destroys.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PanelLoading : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Set in Awake; the last instance to wake is the one kept.
    /// </summary>
    public static PanelLoading instance;
    public Slider _slider;
    public GameObject FillFake;
    public float ThoiGianMayChay = 4f;
    public Text textLoading;
    public GameObject Owl;
    public GameObject PhiThuyen;
    public Transform CheckPoint;

    public Transform PointTo;
    public Transform PointFrom;

    public Transform Mo1;
    public Transform Mo2;
    public Transform Mo3;
    public Transform Mo4;
    public Transform Mo5;
    public Transform Mo6;

    public Transform cloud1;
    public Transform cloud2;
    public Transform cloud3;

    public GameObject HeartFrefab;
    private GameObject _HeartParent;
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _HeartParent = new GameObject("HeartParent");
        // Pulses the first child's x scale to 2 and back every 0.15 s, forever.
        PhiThuyen.transform.GetChild(0).DOScaleX(2f, .15f).SetLoops(-1, LoopType.Yoyo);
        // Copies the slider value to the fill image once; later slider changes are not mirrored
        // here.
        FillFake.GetComponent<Image>().fillAmount = _slider.value;

        // Each Mo moves once to CheckPoint's x, with staggered timing; for example, Mo4 starts at
        // 15 s and arrives at 60 s.
        Mo1.DOLocalMoveX(CheckPoint.localPosition.x, 30);
        Mo2.DOLocalMoveX(CheckPoint.localPosition.x, 35);
        Mo3.DOLocalMoveX(CheckPoint.localPosition.x, 40);
        Mo4.DOLocalMoveX(CheckPoint.localPosition.x, 45).SetDelay(15);
        Mo5.DOLocalMoveX(CheckPoint.localPosition.x, 40).SetDelay(20);
        Mo6.DOLocalMoveX(CheckPoint.localPosition.x, 35).SetDelay(25);

        // With the default 4 s, each cloud snaps back and crosses again every 4 s, and the 2 s and
        // 4 s delays offset the three.
        cloud1.DOLocalMoveX(CheckPoint.localPosition.x, ThoiGianMayChay).SetLoops(-1, LoopType.Restart);
        cloud2.DOLocalMoveX(CheckPoint.localPosition.x, ThoiGianMayChay).SetLoops(-1, LoopType.Restart).SetDelay(2F);
        cloud3.DOLocalMoveX(CheckPoint.localPosition.x, ThoiGianMayChay).SetLoops(-1, LoopType.Restart).SetDelay(4F);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // OnDisable destroyed the root, and Start does not run again once the panel is enabled.
        if (_HeartParent == null)
        {
            _HeartParent = new GameObject("HeartParent");
        }

        GameObject _heart = Instantiate(HeartFrefab, _HeartParent.transform);
        // A z of 10 places the heart 10 units in front of the main camera, under the touch point.
        _heart.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 10f));
        // Each heart removes itself after 2 s.
        Destroy(_heart, 2f);
    }

    private void OnDisable()
    {
        // Destroying the parent also removes any hearts still alive.
        Destroy(_HeartParent);
    }
}
