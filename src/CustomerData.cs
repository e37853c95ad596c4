/*
 * Serializable data types composed into CustomerData, a ScriptableObject asset created from the
 * GGJ/CustomerData menu. Each asset describes one customer: opening dialogue block, one question
 * set per round, portrait sprites named by emotion, memory item configs with optional minigame
 * prefab and clue text, the memory scene and the correct mask.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CustomerMemoryItemConfig
{
    public string itemId;

    public MemoryActionType actionType;

    [Header("MiniGame (Optional)")]
    public GameObject miniGamePanelPrefab;

    [Header("Clue Popup After Clear / Click")]
    public string clueTitle;

    [TextArea(3, 10)]
    public string clueDescription;
}

[System.Serializable]
public class QuestionEntry
{
    public string displayName;   // UI 显示文字
    public string blockName;     // Fungus Block 名称（留空则不播对白）
    public int    score;         // 命中该题得分（5/3/1）
}

[System.Serializable]
public class PortraitConfig
{
    public string emotionName;   // 表情名
    public Sprite portraitSprite;// 对应头像
}
[System.Serializable]
public class RoundQuestions
{
    public QuestionEntry[] questions;
}

[CreateAssetMenu(menuName = "GGJ/CustomerData")]
public class CustomerData : ScriptableObject
{
    public string introBlockName;  // 第 0 轮前的开场 Say Block
    public RoundQuestions[] rounds; // 按轮顺序，三轮各一条
    
    // 表情配置（至少要有 calm）
    [Header("Portraits")]
    public List<PortraitConfig> portraits;
    
    [Header("Customer Introduction")]
    [TextArea(3, 10)]
    public string customerIntro;
    [Header("Customer Name")]
    public string customerName;
    [Header("Memory Item Configs For This Customer")]
    public List<CustomerMemoryItemConfig> memoryItems;

    [Header("Memory")]
    public MemorySceneId memoryScene;
    [Header("Correct Mask")]
    public MaskData correctMask;
}
