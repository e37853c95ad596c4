/*
 * Holds the references for one question button: its button, label and CanvasGroup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestionButtonItem : MonoBehaviour
{
    public Button button;
    public TMP_Text label;
    public CanvasGroup canvasGroup; // 用 CanvasGroup 做隐藏/淡出更省心

    /// <summary>
    /// Editor Reset fills only empty fields, searching this object and its children.
    /// </summary>
    private void Reset()
    {
        if (!canvasGroup) canvasGroup = GetComponent<CanvasGroup>();
        if (!button) button = GetComponentInChildren<Button>(true);
        if (!label) label = GetComponentInChildren<TMP_Text>(true);
    }
}
