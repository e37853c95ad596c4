/*
 * Asset holding a mask's name, base sprite and score, which defaults to 40.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GGJ/Mask Data")]
public class MaskData : ScriptableObject
{
    public string maskName;
    public Sprite baseSprite;

    public int score = 40;
}
