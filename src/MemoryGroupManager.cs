/*
 * Sets up the memory scene for a customer. It activates the sub group whose id matches the
 * customer's memory scene, hides every MemoryItem under it, then plays reveals according to the
 * customer's item configs. RevealOnly entries reveal at once and open the clue popup partway
 * through. The first MiniGameThenPopup entry instead opens a mini game, and its clear callback
 * reveals that item through the map built in this call.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MemoryGroupManager : MonoBehaviour
{
    [System.Serializable]
    public class SubGroup
    {
        public MemorySceneId id;
        public GameObject root;
    }

    [Header("Sub Groups")]
    public SubGroup[] subGroups;

    [Header("Popup (optional)")]
    public CluePopup popup; // 没拖也能飞，只是不弹窗

    [Header("MiniGame (optional)")]
    public MiniGameManager miniGame; // 如果 Reveal 里要先做小游戏，这里需要引用

    private void Awake()
    {
        if (!popup)
        {
            // Inactive objects are searched too, so a popup that hid itself in Awake is still
            // found.
            popup = FindObjectOfType<CluePopup>(true);
        }
        if (!miniGame)
        {
            miniGame = GetComponentInChildren<MiniGameManager>(true); // 默认从 MemoryGroup 向下找
        }
    }

    public void Refresh(CustomerData customer)
    {
        if (customer == null)
        {
            Debug.LogError("[MemoryGroupManager] customer 为空：进入回忆前请设置 FlowManager.currentCustomer");
            return;
        }

        // 1) 切换子组显示
        SubGroup target = null;
        foreach (var g in subGroups)
        {
            // Every sub group is switched on or off here; if several share the matching id, all
            // are activated and the last becomes target.
            bool active = (g.root != null) && (g.id == customer.memoryScene);
            if (g.root) g.root.SetActive(active);
            if (active) target = g;
        }

        if (target == null)
        {
            Debug.LogError("[MemoryGroupManager] 没有找到匹配的 SubGroup，请检查 subGroups 配置");
            return;
        }

        // 2) 收集子组下的所有 MemoryItem
        var items = target.root.GetComponentsInChildren<MemoryItem>(true);
        var map = new Dictionary<string, MemoryItem>(items.Length);
        for (int i = 0; i < items.Length; i++)
        {
            var it = items[i];
            // Items without an id are skipped, so they keep whatever active state and alpha they
            // already had.
            if (!it || string.IsNullOrWhiteSpace(it.itemId)) continue;

            // 先确保初始不可见
            it.gameObject.SetActive(true);
            it.HideInstant();

            // Duplicate ids overwrite, so the last item found wins; keys are trimmed to match the
            // trimmed config ids.
            map[it.itemId.Trim()] = it;
        }

        // 3) 根据 customer.memoryItems 逐个浮现
        if (customer.memoryItems == null || customer.memoryItems.Count == 0)
        {
            Debug.LogWarning("[MemoryGroupManager] customer.memoryItems 为空：这个顾客没有配置信物");
            return;
        }

        // 逐条执行
        foreach (var cfg in customer.memoryItems)
        {
            if (cfg == null || string.IsNullOrWhiteSpace(cfg.itemId)) continue;

            // 仅处理 RevealOnly
            if (cfg.actionType != MemoryActionType.RevealOnly) continue;

            if (!map.TryGetValue(cfg.itemId.Trim(), out var item))
            {
                Debug.LogWarning($"[MemoryGroupManager] 找不到 itemId = {cfg.itemId} 的 MemoryItem（请检查场景信物itemId）");
                continue;
            }

            // 播放浮现
            item.Reveal();

            // 浮现进行到七成时弹线索窗口
            DOVirtual.DelayedCall(item.revealDuration * 0.7f, () =>
            {
                if (popup)
                {
                    popup.Show(cfg.clueTitle, cfg.clueDescription);
                }
            });
        }

        // 4) 对于 MiniGameThenPopup 的信物，通关后再浮现 + 弹窗
        //    这里用“第一条 MiniGameThenPopup”的配置来打开小游戏
        CustomerMemoryItemConfig miniCfg = null;
        for (int i = 0; i < customer.memoryItems.Count; i++)
        {
            var c = customer.memoryItems[i];
            if (c != null && c.actionType == MemoryActionType.MiniGameThenPopup)
            {
                miniCfg = c;
                break;
            }
        }

        // This item is not revealed here; it stays hidden from step 2 until the mini game reports
        // a clear.
        if (miniCfg != null)
        {
            if (!miniGame)
            {
                Debug.LogWarning("[MemoryGroupManager] 场景里没有 MiniGameManager，无法打开小游戏");
                // These early returns only skip the mini game; RevealOnly reveals have already
                // started.
                return;
            }
            if (!miniCfg.miniGamePanelPrefab)
            {
                Debug.LogWarning("[MemoryGroupManager] MiniGameThenPopup 但没有配置 miniGamePanelPrefab");
                return;
            }

            // 打开小游戏面板
            miniGame.Open(miniCfg.miniGamePanelPrefab, onCleared: () =>
            {
                // 小游戏完成后关闭面板
                miniGame.Close();

                // 通关后：浮现对应信物（itemId 指向 MemoryItem）
                if (map.TryGetValue(miniCfg.itemId.Trim(), out var item))
                {
                    item.Reveal();
                }
                else
                {
                    Debug.LogWarning($"[MemoryGroupManager] 通关后要浮现的 itemId 找不到：{miniCfg.itemId}");
                }

                // 浮现后标准弹窗
                if (popup)
                {
                    // Shown right as Reveal starts, not partway through as for RevealOnly entries.
                    popup.Show(miniCfg.clueTitle, miniCfg.clueDescription);
                }
            });
        }
    }
}
