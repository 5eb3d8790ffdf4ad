using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Unit header on the course map. It only holds display fields and the unit id string.
/// </summary>
public class Home_Unit : MonoBehaviour
{
    public Text Name;
    public Text Des;
    public string idUnit;

    // Start is called before the first frame update
    void Start()
    {
 
    }

    // Update is called once per frame
    void Update()
    {
    }
}
