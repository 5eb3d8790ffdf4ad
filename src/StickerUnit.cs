/*
 * On each enable, paints the listCharacter images with the girl or boy sprite set, chosen by the
 * saved ChooseCharacter value. A value of 0, or no saved value, picks the girl set; any other
 * value picks the boy set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class StickerUnit : MonoBehaviour
{
    public Text Title;
    public GameObject StickerLesonPrefab;
    public GameObject StickerParent;
    public AudioClip AudioSticker;
    public GameObject[] listCharacter;
    public Sprite[] listBoy;
    public Sprite[] listGirl;
    void Start()
    {
      
    }

    void Update()
    {
       
    }

    private void OnEnable()
    {
        if(PlayerPrefs.GetInt("ChooseCharacter",0) == 0)
        {
            // Sprites pair with characters by index, so each sprite list needs at least as many
            // entries as listCharacter.
            for(int i = 0;i< listCharacter.Length;i++)
            {
                listCharacter[i].GetComponent<Image>().sprite = listGirl[i];
            }

        }
        else
        {
            for (int i = 0; i < listCharacter.Length; i++)
            {
                listCharacter[i].GetComponent<Image>().sprite = listBoy[i];
            }
        }
    }

}
