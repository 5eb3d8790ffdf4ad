/*
 * Payment-result popup whose close button sends the payment panel back to its first step and then
 * removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpThanhToan : MonoBehaviour
{
    public Image Icon;
    public Text textTilte;
    public Text textContent;
    void Start()
    {

    }

    void Update()
    {
      
    }

    public void OnClickDestroyObject()
    {
        PanelThanhToan.instance.OnClickPhuongThucThanhToan(5);
        Destroy(gameObject);
    }


}
