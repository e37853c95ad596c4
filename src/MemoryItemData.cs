/*
 * Asset holding the title, multi-line description and icon of one memory item.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GGJ/Memory Item Data")]
public class MemoryItemData : ScriptableObject
{
    public string title;
    [TextArea(3, 10)] public string description;
    public Sprite Icon;
}
