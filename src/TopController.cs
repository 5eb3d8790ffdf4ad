/*
 * Top bar of the profile flow. It sets the progress fill and switches task2 between two fixed
 * colors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using static UnityEngine.GraphicsBuffer;

public class TopController : MonoBehaviour
{
    public ProceduralImage task1;
    public ProceduralImage task2;
    public Image progress;
    public Button back;
    public Button notNow;

    public void SetProgressValue(float value)
    {
        // Image keeps fillAmount between 0 and 1, so 0.5 fills half and 1.5 acts as full.
        progress.fillAmount = value;  
    }
    public void SetTask2Color()
    {
        task2.color = ColorChange.ToColor("FFFFFF");
    }
    public void SetDefaultTask2Color()
    {
        task2.color = ColorChange.ToColor("00A0D4");
    }
}
