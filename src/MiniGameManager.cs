/*
 * Spawns one mini game prefab under miniGameRoot and forwards the clear event from its
 * MiniGameCompleteEmitter to the caller's callback.
 */
using UnityEngine;

public class MiniGameManager : MonoBehaviour
{
    public Transform miniGameRoot; // 预制体的生成位置父节点

    private GameObject current;
    private MiniGameCompleteEmitter emitter;

    // 打开小游戏面板
    public void Open(GameObject prefab, System.Action onCleared)
    {
        if (!prefab)
        {
            Debug.LogWarning("MiniGameManager.Open: prefab 为空");
            return;
        }

        // Destroys any previous panel first, so only the newest prefab's clear calls back.
        Close(); // 确保只有一个实例

        current = Instantiate(prefab, miniGameRoot);
        current.SetActive(true);

        emitter = current.GetComponentInChildren<MiniGameCompleteEmitter>(true);
        if (emitter != null)
        {
            emitter.OnCleared += () => onCleared?.Invoke();
        }
        else
        {
            // The panel stays open, and since onCleared can never fire, only Close removes it.
            Debug.LogWarning("小游戏Prefab里没有 MiniGameCompleteEmitter：无法监听通关");
        }
    }

    // 关闭小游戏面板
    public void Close()
    {
        emitter = null;
        if (current)
        {
            Destroy(current);
            current = null;
        }
    }
}
