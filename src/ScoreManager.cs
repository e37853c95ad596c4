/*
 * Keeps one running score total, reachable through the static instance.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;

    [Header("RunTime")]
    public int totalScore; //当前总分数

    void Awake()
    {
        // A second copy destroys its whole GameObject, so the first manager and its score stay in
        // use.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    //重置分数（点菜单start键时调用）
    public void ResetScore()
    {
        totalScore = 0;
    }

    //加分
    public void AddScore(int delta)
    {
        totalScore += delta;
    }
}
