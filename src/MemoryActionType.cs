/// <summary>
/// What a memory item does when the player enters the memory: fade in with its clue, or first
/// open its mini-game and fade in once it is cleared.
/// </summary>
public enum MemoryActionType
{
    RevealOnly,
    MiniGameThenPopup
}
