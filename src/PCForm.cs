/*
 * Groups the login screen's sub-panels so a controller can switch between them by toggling their
 * objects.
 */
using UnityEngine;

/// <summary>
/// Main Form
/// </summary>
public class PCForm : MonoBehaviour
{
    public PCLoginForm login;

    public PCActiveCodeForm activeCode;

    public PCConfirmUserInfo confirmInfo;

    public GameObject forgotPass;
}
