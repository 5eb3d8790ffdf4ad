/*
 * Runs the onboarding pager. TiepTheo advances the snap scroller, DragTiepTheo reacts to the page
 * already reached, and both switch the bottom buttons by page and log the step. Page 4 shows
 * btnHocThuMienPhi instead of btnTiepTheo. Reaching page 2 starts speech-detection setup after
 * half a second. The static instance points at the most recently awakened form.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityWebGLSpeechDetection;

public class OnBoardingForm : MonoBehaviour
{
    public static OnBoardingForm instance;
    public HorizontalScrollSnap HScr;
    public GameObject btnHocThuMienPhi;
    public GameObject btnLogin;
    public GameObject btnTiepTheo;

    private ISpeechDetectionPlugin _mSpeechDetectionPlugin;

    private void Awake()
    {
        instance = this;
    }

    public void TiepTheo()
    {
        HScr.NextScreen();
        // The page is read after NextScreen, so moving from 3 to 4 lands here. TiepTheo leaves
        // btnLogin as it was on that page, while DragTiepTheo hides it.
        if (HScr.CurrentPage == 4)
        {
            btnHocThuMienPhi.SetActive(true);
            btnTiepTheo.SetActive(false);
        }
        else
        {
            btnHocThuMienPhi.SetActive(false);
            btnLogin.SetActive(false);
            btnTiepTheo.SetActive(true);
        }

        if (HScr._currentPage == 2)
        {
            StartCoroutine(DelayTime());
        }

        // Pages are 0-based, so page 0 is logged as "step1" and page 4 as "step5".
        UsingFirebaseAnalytic.instance.OnboardingView("step" + (HScr.CurrentPage + 1));
    }

    private IEnumerator DelayTime()
    {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(InitSpeech());
    }

    public void DragTiepTheo()
    {
        if (HScr.CurrentPage == 4)
        {
            btnHocThuMienPhi.SetActive(true);
            btnLogin.SetActive(false);
            btnTiepTheo.SetActive(false);
        }
        else
        {
            btnHocThuMienPhi.SetActive(false);
            btnLogin.SetActive(false);
            btnTiepTheo.SetActive(true);
        }

        if (HScr._currentPage == 2)
        {
            StartCoroutine(DelayTime());
        }
        UsingFirebaseAnalytic.instance.OnboardingView("step" + (HScr.CurrentPage + 1));
    }

    /// <summary>
    /// Looks up the plugin once and caches it, and stops with an error log if none exists.
    /// Otherwise it launches the proxy, waits frame by frame until the plugin reports available,
    /// and then sets English. Each visit to page 2 runs this again, but the cached plugin skips the
    /// lookup.
    /// </summary>
    private System.Collections.IEnumerator InitSpeech()
    {
        // ::: SPEECH DETECTION
        if (_mSpeechDetectionPlugin == null)
        {
            _mSpeechDetectionPlugin = ProxySpeechDetectionPlugin.GetInstance();
        }

        if (_mSpeechDetectionPlugin == null)
        {
            Debug.LogError("WebGL Speech khong duoc set");
            yield break;
        }

        _mSpeechDetectionPlugin.ManagementLaunchProxy();

        System.Diagnostics.Process.Start("CHROME.EXE", "http://localhost:5000");

        // There is no timeout; polling continues every frame until IsAvailable returns true.
        while (!_mSpeechDetectionPlugin.IsAvailable())
        {
            yield return null;
        }

        _mSpeechDetectionPlugin.SetLanguage(
                    "en-US");

        Debug.Log("set speech DONE");
    }
}
