using UnityEngine;
using UnityEngine.UI;

public class MiniGameCompleteButton : MonoBehaviour
{
    public MiniGameCompleteEmitter emitter;

    /// <summary>
    /// 直接在按钮 OnClick 里绑这个函数：忽略血条，立刻发消息
    /// </summary>
    public void CompleteNow()
    {
        // 兜底：如果 Inspector 忘绑 emitter，就自动找父节点上的
        if (!emitter)
            emitter = GetComponentInParent<MiniGameCompleteEmitter>();

        // If no emitter is assigned or found on a parent, the click does nothing; a parent found
        // by the lookup is kept in the field for later clicks.
        if (emitter)
            emitter.Complete();
    }
}
