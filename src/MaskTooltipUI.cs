/*
 * A shared tooltip that shows text and keeps its root at a fixed screen offset from a world point.
 * Show stores the point, sets the text and makes the root visible. While visible and follow is
 * set, each LateUpdate reprojects that stored point through the camera, so camera movement keeps
 * the tooltip aligned. Hide clears the flag and deactivates the root.
 */
using UnityEngine;
using TMPro;

// 悬浮提示气泡（UI 版）：覆盖当前已有叠加层（启用时显示），跟随目标位置
public class MaskTooltipUI : MonoBehaviour
{
    public static MaskTooltipUI Instance { get; private set; }

    [Header("Refs")]
    public RectTransform root;       // Canvas 下的 tooltip 根节点（叠加在当前UI之上）
    public TMP_Text label;           // 文本：可写公式，如 $H^+$
    public Camera worldCamera;       // 如果你移动的是UI节点并且希望自动换算到UI位置，可把 MainCam 放这里（可空）

    [Header("Follow")]
    public Vector2 screenOffset = new Vector2(30f, 30f); // 离目标点右上角的偏移
    public bool follow = true;

    private Vector3 followWorldPos;
    private bool visible;

    void Awake()
    {
        // The most recently awakened instance becomes Instance.
        Instance = this;
        if (!root) root = transform as RectTransform;
        if (!worldCamera) worldCamera = Camera.main;
        Hide();
    }

    void LateUpdate()
    {
        if (visible && follow)
        {
            UpdatePosition(followWorldPos);
        }
    }

    public void Show(string text, Vector3 worldPos)
    {
        if (!root || !label) return;
        visible = true;
        followWorldPos = worldPos;
        label.text = text;

        root.gameObject.SetActive(true);
        UpdatePosition(worldPos);
    }

    public void Hide()
    {
        visible = false;
        if (root) root.gameObject.SetActive(false);
    }

    private void UpdatePosition(Vector3 worldPos)
    {
        // 如果是 Screen Space - Overlay：root.position 直接用屏幕坐标
        // 转屏幕坐标
        var cam = worldCamera ? worldCamera : Camera.main;
        if (!cam) return;

        Vector3 screen = cam.WorldToScreenPoint(worldPos);

        // The offset is in screen pixels: a point that projects to (400, 300) with the default
        // offset puts root at (430, 330), and the projected z is kept.
        root.position = screen + (Vector3)screenOffset;
    }
}
