/*
 * Writes the total score and the current day to the result texts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResultUI : MonoBehaviour
{
    [Header("Refs")]
    public TextMeshProUGUI dayText;
    public TextMeshProUGUI scoreText;

    public void Refresh()
    {
        // A missing ScoreManager shows 0; without a FlowManager the day text is left unchanged.
        int total = ScoreManager.instance ? ScoreManager.instance.totalScore : 0;

        if (scoreText) scoreText.text = $"{total}";

        if(dayText && FlowManager.instance)
        {
            dayText.text = $"Day {FlowManager.instance.CurrentDay}";
        }
    }
}
