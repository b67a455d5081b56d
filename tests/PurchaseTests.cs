using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests : GameTest
{
    public PurchaseTests()
    {
        ReturningPlayer();
        Start();
    }

    static void Buy(string productId)
    {
        UnityInAppPurchaseManager.GetSharedInstance().InitiatingPurchase(productId);
        Run("wait 1");
    }

    [Theory]
    [InlineData(Constants._iap_productId_undo, 5, 0, 0)]
    [InlineData(Constants._iap_productId_magicwand, 0, 3, 0)]
    [InlineData(Constants._iap_productId_cleaner, 0, 0, 3)]
    [InlineData(Constants._iap_productId_undoPack, 25, 0, 0)]
    [InlineData(Constants._iap_productId_magicwandPack, 0, 15, 0)]
    [InlineData(Constants._iap_productId_cleanerPack, 0, 0, 15)]
    [InlineData(Constants._iap_productId_specialOffer, 24, 24, 24)]
    public void EachPaidItemProductGrantsItsItems(string productId, int undo, int wand, int clear)
    {
        StandInStore.SetAnswer(StoreAnswer.Paid);
        Buy(productId);

        Assert.Equal(new[] { 5 + undo, 2 + wand, 2 + clear }, new[] { Stat._rewindItemCount, Stat._levelUpItemCount, Stat._clearItemCount });
        Assert.Equal((2 + wand).ToString(), TextAt("UICanvas/PlayUI/LevelUpButton/CountText"));
        Assert.False(GameManager.GetSharedInstance().GetIsPurchaising());
    }

    [Theory]
    [InlineData(Constants._iap_productId_unlockClassical, 1)]
    [InlineData(Constants._iap_productId_unlockMedieval, 2)]
    [InlineData(Constants._iap_productId_unlockIndustrial, 3)]
    [InlineData(Constants._iap_productId_unlockGlobal, 4)]
    [InlineData(Constants._iap_productId_space, 5)]
    public void EachPaidAgeUnlocksThatAgeWithItsBadge(string productId, int ageIndex)
    {
        StandInStore.SetAnswer(StoreAnswer.Paid);
        Buy(productId);

        Assert.True(Stat._isAgeUnlock[ageIndex]);
        Assert.True(Shown("UICanvas/PlayUI/AgeButton/NotiImage"));
    }

    [Fact]
    public void PaidNoAdsRemovesTheBannerAndTheButton()
    {
        StandInStore.SetAnswer(StoreAnswer.Paid);
        Run("click UICanvas/PlayUI/NoAdsButton");
        Run("wait 1");

        Assert.True(GameDataManager.GetSharedInstance().GetIsNoAds());
        Assert.False(Shown("UICanvas/PlayUI/NoAdsButton"));
        Assert.Contains("[ads] banner destroyed", StandInLog);
        Assert.False(Shown("UICanvas/LoadingUI"));
    }

    [Fact]
    public void PaidEgyptUnlocksItAndReturnsToTheSpecialAges()
    {
        StandInStore.SetAnswer(StoreAnswer.Paid);
        Run("click UICanvas/PlayUI/SpecialAgeButton");
        Run("click UICanvas/SpecialAgePopupUI/EgyptButton");
        Run("click UICanvas/EgyptMissionPopupUI/Button_Buy");
        Run("wait 1");

        Assert.True(Stat._isAgeUnlock[6]);
        Assert.False(Shown("UICanvas/EgyptMissionPopupUI"));
        Assert.True(Shown("UICanvas/SpecialAgePopupUI"));
    }

    [Theory]
    [InlineData(StoreAnswer.ForgedReceipt)]
    [InlineData(StoreAnswer.Cancelled)]
    [InlineData(StoreAnswer.Declined)]
    public void AnUnpaidOrUnverifiedPurchaseGrantsNothingAndEndsThePurchase(StoreAnswer answer)
    {
        StandInStore.SetAnswer(answer);
        Run("click UICanvas/PlayUI/NoAdsButton");
        Assert.True(Shown("UICanvas/LoadingUI"));
        Run("wait 1");

        Assert.False(GameDataManager.GetSharedInstance().GetIsNoAds());
        Assert.False(Shown("UICanvas/LoadingUI"));
        Assert.False(GameManager.GetSharedInstance().GetIsPurchaising());
    }
}
