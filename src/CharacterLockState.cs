/// <summary>
/// Whether a character or torch may be equipped. SaveData.IsCharacterUnlocked and IsTorchUnlocked
/// answer with it.
/// </summary>
public enum CharacterLockState
{
    Locked,
    Unlocked
}
