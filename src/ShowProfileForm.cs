/*
 * Holds the profile card that EditForm fills with the current profile.
 */
using UnityEngine;

public class ShowProfileForm : MonoBehaviour
{
    public ProfileCardController card;
}
