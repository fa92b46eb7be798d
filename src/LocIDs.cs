/// <summary>
/// Ids of the localised texts. The value is the 1-based row of Resources/Loc_Strings (counting
/// only non-blank lines; LocManager.Get(LocIDs)), so the n-th row of that file is the id whose
/// value is n and its first column is the id's name. A new id goes at the end here and its row at
/// the end of the file. The names are also read from the achievement CSV ("LocID" column) and
/// serialised in the character and torch data, so they must not be renamed.
/// </summary>
public enum LocIDs
{
    /// <summary>
    /// No text: LocManager answers an empty string, and popups keep the text their container has.
    /// </summary>
    None = 0,
    Confirm_Ok = 1,
    Confirm_Yes,
    Close,
    Claim,
    Generic_On,
    Generic_Off,
    Generic_Mute,
    Generic_Unmute,
    Generic_Haptic,
    Generic_Character,
    Generic_Torch,
    Generic_Damage,
    Generic_BatteryLife,
    Generic_TorchLength,
    Generic_CriticalHit,
    Upgrade_Damage,
    Upgrade_Battery,
    Upgrade_Length,
    Upgrade_Critical,
    Powerup_Damage,
    Powerup_Coins,
    NEW_HIGH_SCORE_1,
    Unlock_Distance,
    Popup_Quit_Title,
    Popup_Quit,
    Popup_ResetData,
    Settings_ResetData,
    Settings_Resetting,
    Popup_Version_Upgrade_Title,
    Popup_Version_Upgrade_Message,
    Error_Network,
    Error_Network_Message,
    Purchase_Successful,
    Purcahse_Failed,
    Sub_Button,
    Sub_Summary,
    Sub_Cancelled_Title,
    Sub_Cancelled_Body,
    Ad_Title_1,
    Ad_Title_2,
    Watch_Ad_Item,
    Rent_Title,
    Rent_Character,
    Rent_Torch,
    Achievement_DefeatEnemy,
    Achievement_DefeatFairy,
    Achievement_CollectChest,
    Achievement_CollectBoost,
    Achievement_AchieveScore,
    Achievement_UnlockCharacter,
    Achievement_UnlockTorch,

    // Character and torch names (the data's locID) and any other new ids are added below, each
    // with its row appended at the end of Resources/Loc_Strings.txt in the same order.
    /// <summary>
    /// A Resources sprite path per language (LocalisedImageSwitch).
    /// </summary>
    Image_Logo,
    /// <summary>
    /// The privacy policy's address per language (LocalisedURLOpener).
    /// </summary>
    URL_Privacy,
    Character_Default,
    Character_Bat,
    Character_Witch,
    Character_Vampire,
    Character_GhostKing,
    Character_Pumpkin,
    Character_PPChallenge,
    Torch_Default,
    Torch_Blue,
    Torch_Green,
    Torch_Fire,
    Torch_Uranium,
    Torch_Gold,
    Torch_Halloween,
}
