/*
 * Shows a title and body in a panel that starts hidden, then hides it again; root falls back to
 * this object.
 */
using UnityEngine;
using TMPro;

public class CluePopup : MonoBehaviour
{
    public GameObject root;      // 弹窗根(可不传=自己)
    public TMP_Text titleText;
    public TMP_Text bodyText;

    private void Awake()
    {
        if (!root) root = gameObject;
        root.SetActive(false);
    }

    public void Show(string title, string body)
    {
        // Unassigned text fields are skipped, but the panel still opens.
        if (titleText) titleText.text = title;
        if (bodyText) bodyText.text = body;

        root.SetActive(true);
    }

    // 给按钮 OnClick 用：关闭弹窗
    public void Close()
    {
        root.SetActive(false);
    }
}
