namespace XHFrameWork
{
    /// <summary>
    /// The views; each name is also its layout's name under Prefabs/Views. WorldUI is the map
    /// itself, current while no view is open.
    /// </summary>
    public enum EnumUIType
    {
        MainUI,
        BallUI,
        BuyGoldUI,
        ShopUI,
        PetBagUI,
        PetUI,
        ChangePetUI,
        CaughtPetUI,
        CharacterUI,
        FightUI,
        GiftUI,
        PlayerRewardUI,
        TreasureHunterUI,
        RankingListUI,
        SettingUI,
        WorldUI,
    }
}
