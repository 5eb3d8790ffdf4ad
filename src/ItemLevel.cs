using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Row in the level-detail list that forwards taps by position.
/// </summary>
public class ItemLevel : MonoBehaviour
{
    public TMP_Text textTitle;
    public TMP_Text textContent;
    // Start is called before the first frame update
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnClickItemLevel()
    {
        // The sibling index is used as the lesson index, so the rows must stay in lesson order.
        HomeManager.instance.OnClickLessonInLevelDetail(gameObject.transform.GetSiblingIndex());
    }
}
