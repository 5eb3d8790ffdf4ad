/*
 * Pause dialog. Opening it stops effects and music, and each button restores Time.timeScale to 1
 * so play runs at normal speed again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PanelQuit : MonoBehaviour
{
    public Button btnQuit;
    public Button btnRestart;
    public Button btnContinue;

    void Start()
    {
        SoundManager.instance.StopfxMusic();
        btnContinue.onClick.AddListener(() =>
        {
            SoundManager.instance.PlayFxAndMusic();
            // Destroy takes effect at the end of the frame, so the lines after it still run.
            Destroy(gameObject);
            // Resumes the VideoPlayer on the first child of a "Video"-tagged object only when such
            // an object exists.
            if (GameObject.FindGameObjectWithTag("Video") != null)
                GameObject.FindGameObjectWithTag("Video").transform.GetChild(0).GetComponent<UnityEngine.Video.VideoPlayer>().Play();
            Time.timeScale = 1f;
        });
        btnQuit.onClick.AddListener(() =>
        {
            Time.timeScale = 1f;
            // Quit removes the object tagged PanelGamePlay and shows the home panel.
            Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
            HomeManager.instance.PanelHome.SetActive(true);
            Destroy(gameObject);
        });
        btnRestart.onClick.AddListener(() =>
        {
            // Restart clears Unity's asset bundle cache and logs the retry. It removes the current
            // gameplay panel, shows the loading object and requests the game list again for
            // HomeManager.idPart.
            Caching.ClearCache();
            UsingFirebaseAnalytic.instance.PartRetry(HomeManager.instance.part_Code);
            Time.timeScale = 1f;
            Destroy(GameObject.FindGameObjectWithTag("PanelGamePlay"));
            Debug.Log("idPart" + HomeManager.idPart);
            HomeManager.instance.Loadding1.SetActive(true);
            HomeManager.instance.CallApiListGame(HomeManager.idPart, HomeManager.instance.CallbackListGame);
            Destroy(gameObject);
            Debug.Log("Restarttt");
        });
    }
}
