using UnityEngine;

/// <summary>
/// The single-game test build's panel; PrepareSource hides it once the game screens are built.
/// </summary>
public class TestGame : MonoBehaviour
{
    public static TestGame instance;
    public GameObject Panel;

    private void Awake()
    {
        instance = this;
    }
}
