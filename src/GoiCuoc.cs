using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A package card in the payment panel: its name, price and id, the "best saving" badge and the
/// button that starts buying it. PanelThanhToan fills and wires it.
/// </summary>
public class GoiCuoc : MonoBehaviour
{
    public Text Title;
    public Text Price;
    public int packageId;
    public GameObject TietKiemNhat;
    public Button btnGoiCuoc;
}
