/*
 * Empty marker component. ConfirmInfomation only toggles its GameObject to show or hide the cancel
 * confirmation.
 */
using UnityEngine;

public class ConfirmPanel4th : MonoBehaviour
{
    
}
