using Game_4;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Game 4 slot, added at run time by BindingDatasGame4 and named by its piece's index. A piece
/// whose letter has the slot's name is right: the slot shows the letter and the game counts it.
/// Any other piece is wrong and goes back.
/// </summary>
public class AnswerPlace : MonoBehaviour, IDropHandler
{
    private bool isFilled;

    public void OnDrop(PointerEventData eventData)
    {
        if (isFilled || eventData.pointerDrag == null)
        {
            return;
        }

        Choice choice = eventData.pointerDrag.GetComponent<Choice>();
        PrefControl piece = eventData.pointerDrag.GetComponent<PrefControl>();
        if (choice == null || choice.isPlaced || piece == null || choice.Game == null)
        {
            return;
        }

        BindingDatasGame4 game = choice.Game;
        if (piece.partLetter.name == gameObject.name)
        {
            isFilled = true;
            choice.isPlaced = true;

            // The letter moves from the piece into the slot, which becomes visible.
            Image image = GetComponent<Image>();
            Color color = image.color;
            color.a = 1f;
            image.color = color;
            piece.partLetter.SetActive(false);

            SoundManager.instance.PlayFxSound("right");
            // temp counts the pieces placed; the point follows it at once, before the game's
            // next Update checks for the end.
            game.temp++;
            game.CalcPoint();
            game.SetAnimTrue();
            game.PlayAnswerVoice(gameObject.name);
        }
        else
        {
            SoundManager.instance.PlayFxSound("wrong");
            game.SetAnimFalse();
        }
    }
}
