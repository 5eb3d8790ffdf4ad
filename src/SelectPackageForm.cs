/*
 * Package screen actions. The purchase button sets the banner source to "onboarding" and spawns
 * the registration panel as a child of this object. The other two buttons open external pages
 * through Application.OpenURL.
 */
using UnityEngine;

public class SelectPackageForm : MonoBehaviour
{
    public GameObject PanelDangKyMuaPrefab;
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnClickDangKyMua()
    {
        APIRequest.source_banner = "onboarding";
        Instantiate(PanelDangKyMuaPrefab, gameObject.transform);
    }

    public void OnClickZalo()
    {
        Application.OpenURL("https://zalo.me/0000000000000000000");
    }

    public void OnClickYoutube()
    {
        Application.OpenURL("https://www.youtube.com/watch?v=EXAMPLEVIDEO");
    }
}
