/*
 * Full-screen popup. Its link starts the parent info flow with index 1 and hides its own visuals
 * half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpFull : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnClickLink()
    {
        APIRequest.source_banner = "PoupFull";
        // Both coroutines run on this popup, so it is hidden rather than destroyed, which would
        // stop them.
        StartCoroutine(HomeManager.instance.delayOnClickInfoParent(1));
        StartCoroutine(DelayTime());
    }

    public void OnClickDestroy()
    {
        Destroy(gameObject);
    }

    IEnumerator DelayTime()
    {
        yield return new WaitForSeconds(0.5f);
        // Disables the background image and its first two children, but the object stays alive.
        GetComponent<UnityEngine.UI.Image>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
    }
}
