/*
 * Holds the two text labels that the activation success panel sets.
 */
using UnityEngine;
using TMPro;

public class ActiveCodeSuccessPanel : MonoBehaviour
{
    public TMP_Text content;
    public TMP_Text btnLabel;
}
