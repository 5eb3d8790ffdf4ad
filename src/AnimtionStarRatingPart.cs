/*
 * Plays the end-of-lesson rating sequence. Start sets the praise text from the star count and
 * passes the count to the star effect. A coroutine started in Awake waits until that effect
 * reports isEnd, then spawns confetti, slides the character in and plays a voice line for the
 * count. StarController shows the stars and plays the per-count star sound. The coroutine parents
 * confetti under the holder that Start creates, so it relies on Start having run before isEnd is
 * seen true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimtionStarRatingPart : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so it points at the most recently woken rating panel.
    /// </summary>
    public static AnimtionStarRatingPart instance;
    [Header("Number Star")]
    /// <summary>
    /// 1 sao > Good Job!
    /// 2 sao > Perfect!
    /// 3 sao > Excellient!
    /// </summary>
    public int NumberStar = 1;
    [Header("Object")]
    public GameObject AnimationStar;
    public GameObject Character;
    public Text textGoodJob;
    [Header("Audio Clip")]
    public AudioClip MotSao;
    public AudioClip HaiSao;
    public AudioClip BaSao;
    public AudioClip GoodJob;
    public AudioClip Perfect;
    public AudioClip Excelient;
    public AudioClip cheer;
    public AudioClip star_box_bg;
    [Header("Confetti Objects")]
    public GameObject PhaoHoaGiayPrefab;
    public Transform PointSinhPhaoHoaGiay;
    private GameObject PhaoHoaGiay;
    private GameObject PhaoHoaooooo;

    #region System
    void Awake()
    {
        instance = this;

        StartCoroutine(PlayCharacter());
    }

    // Start is called before the first frame update
    void Start()
    {
        PhaoHoaGiay = new GameObject("PhaoHoaGiay");

        //Create Position
        PointSinhPhaoHoaGiay.SetParent(PhaoHoaGiay.transform);

        SoundManager.instance.fxSource.PlayOneShot(star_box_bg);
        AnimationStar.GetComponent<starFxController>().ea = NumberStar;
        // Only 1 and 3 have their own text; any other count, including 0 or 4, shows "Perfect!".
        if (NumberStar == 1)
        {
            textGoodJob.text = "Good job!";
        }
        else if (NumberStar == 3)
        {
            textGoodJob.text = "Excellent!";
        }
        else
        {
            textGoodJob.text = "Perfect!";
        }
    }

    #endregion

    public void StarController()
    {
        AnimationStar.SetActive(true);

        // Play Sound each star
        if (NumberStar == 1)
        {
            // Setting clip and calling Play cuts off whatever fxSource was playing through its
            // clip, unlike the PlayOneShot calls used elsewhere.
            SoundManager.instance.fxSource.clip = MotSao;
            SoundManager.instance.fxSource.Play();
        }
        else if (NumberStar == 2)
        {
            SoundManager.instance.fxSource.clip = HaiSao;
            SoundManager.instance.fxSource.Play();
        }
        else
        {
            SoundManager.instance.fxSource.clip = BaSao;
            SoundManager.instance.fxSource.Play();
        }
    }

    IEnumerator PlayCharacter()
    {
        //Đợi animation sao bay vào > Play Character
        yield return new WaitUntil(() => AnimationStar.GetComponent<starFxController>().isEnd);

        PhaoHoaooooo = Instantiate(PhaoHoaGiayPrefab, PhaoHoaGiay.transform);
        // Takes x and y from the spawn point but fixes z at 80.
        PhaoHoaooooo.transform.localPosition = new Vector3(PointSinhPhaoHoaGiay.localPosition.x, PointSinhPhaoHoaGiay.localPosition.y, 80);
        SoundManager.instance.fxSource.PlayOneShot(cheer);
        Character.SetActive(true);
        // Play Character Animation
        Character.transform.DOLocalMove(Vector3.zero, 0.5f).SetDelay(0.5f).OnComplete(delegate
        {
            // Loops forever (-1) as a squash-and-stretch idle; nothing here stops this tween.
            Character.transform.DOScale(new Vector3(0.98f, 1.03f, 1f), 0.15f).SetLoops(-1, LoopType.Yoyo);
            textGoodJob.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutBounce);
            if (NumberStar == 1)
            {
                SoundManager.instance.fxSource.clip = GoodJob;
                SoundManager.instance.fxSource.Play();
            }
            else if (NumberStar == 2)
            {
                SoundManager.instance.fxSource.clip = Perfect;
                SoundManager.instance.fxSource.Play();
            }
            else
            {
                SoundManager.instance.fxSource.clip = Excelient;
                SoundManager.instance.fxSource.Play();
            }
        });
    }

    void OnDestroy()
    {
        // Destroying the holder also removes the confetti and the spawn point parented under it.
        Destroy(PhaoHoaGiay);
    }

}
