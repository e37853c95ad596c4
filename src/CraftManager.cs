using UnityEngine;
using UnityEngine.UI;   // 用于操作 UI.Image

// CraftManager：装扮阶段的总指挥。
// 它负责拿到“当前顾客最终戴的那张面具”，然后在场景里把这张面具显示出来。
//
// 在你们项目的流程是：
//   - CustomerState /Memory 流程结束
//   - RoundManager 决定被选中的那张 MaskData（correctMask）
//   - FlowManager/UIManager 切换到 UICraft 面板
//
// UICraft 面板上有一个 Image（MaskBaseImage 的利用位置），用来显示最终面具的外观。
// CraftManager 就是控制这张 UI Image 显示哪张 sprite 的，以及负责清空之前贴上去的贴纸。
public class CraftManager : MonoBehaviour
{
    /// <summary>
    /// Without this image, Init returns early and does nothing, not even clearing stickers.
    /// </summary>
    public Image maskBaseImage;

    /// <summary>
    /// Optional; when it is unset, the previous customer's stickers are not cleared.
    /// </summary>
    public CraftStickerManager stickerManager;

    // Init 在进入装扮阶段时由 FlowManager 调用。
    // 参数 mask 就是 CustomerState 里赢下来的那张 MaskData（可能与这位顾客预设的 correctMask 一致）。
    public void Init(MaskData mask)
    {
        if (!maskBaseImage)
        {
            // 如果没有赋值 maskBaseImage，就【什么都不用做】。原因：
            // 假设我们误把 CraftManager 挂在其他面板上（例如 UIShop），
            // 那我们不希望它在 UIShop 这里尝试访问一个不存在的 Image，那样会报错。
            return;
        }

        // 在给新顾客初始化前，先把上一位顾客贴纸上的贴纸全部销毁
        if (stickerManager)
        {
            // Clearing happens before the sprite swap, so old stickers are never shown over the
            // new mask.
            stickerManager.ClearAllPlacedStickers();
        }

        // 在这里将传进来的 maskBaseImage 中的 sprite 换成配置里的 baseSprite。
        maskBaseImage.sprite = mask.baseSprite;
    }
}
