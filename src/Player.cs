/*
 * Switches the body to Dynamic on the frame the "Play" button is pressed.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public Rigidbody2D rb;

    private void Update()
    {
        if (Input.GetButtonDown("Play"))
        {
            rb.bodyType = RigidbodyType2D.Dynamic;
        }
    }
}
