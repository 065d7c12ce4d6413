using UnityEngine;
using DG.Tweening;

public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// Set once the new-high-score effect shows, so later rises in this object's life don't repeat
    /// it; never set during the tutorial.
    /// </summary>
    public bool isHadHighScore;

    public int Score
    {
        get { return PlayerPrefs.GetInt(ConstantKey.CURRENT_SCORE, 0); }
        set
        {
            PlayerPrefs.SetInt(ConstantKey.CURRENT_SCORE, value);
            // Score 120 against a stored high of 100 raises the high to 120 and updates the UI; a
            // score of 100 does neither.
            if (value > High_Score)
            {
                if (!isHadHighScore)
                {
                    if (!GameManager.instance.isTutorial)
                    {
                         GameManager.instance.uiManager.ShowNewHighScoreEff();
                        isHadHighScore = true;
                    }
                    
                }
                High_Score = value;
                GameManager.instance.uiManager.Update_HighScore(value);
            }
            // Persists the current-score write above.
            PlayerPrefs.Save();
        }
    }

    public int High_Score
    {
        get { return PlayerPrefs.GetInt(ConstantKey.HIGH_SCORE, 0); }
        set
        {
            PlayerPrefs.SetInt(ConstantKey.HIGH_SCORE, value);
            PlayerPrefs.Save();
        }
    }
}
