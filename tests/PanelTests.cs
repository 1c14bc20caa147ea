/*
 * Drives the hint popup, the endings and items galleries, the rating prompt and the purchase
 * buttons through clicks and published messages. Each test checks the result in active objects,
 * texts, star colours, console output and PlayerPrefs. Ads and payments are switched by setting
 * ADManager.instance.IsRewardVideoReady and StandInStore.paymentApproved between steps.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Hints, the endings and items galleries, the rating prompt, remove ads.
public class PanelTests : SceneTest
{
    /// <summary>
    /// Path prefix of the rating prompt's children.
    /// </summary>
    const string Feedback = "Canvas/Feedback/";

    [Fact]
    public void Hints_OpenOneAtATime_EachAfterARewardedVideo_AndStayOpen()
    {
        // Level 1 shows three hint rows, since Tip3 is shown and Tip4 is hidden.
        Click("Canvas/Menu/Levels/1", "Canvas/Game/Hint");
        Assert.Equal("Tip\nThe key lies by the wall.", Text(Tips + "Tip1/Text"));
        Assert.True(Shown(Tips + "Tip3"));
        Assert.False(Shown(Tips + "Tip4"));
        // Hints open strictly in order, so Tip2's lock ignores a click while Tip1 is still locked.
        Click(Tips + "Tip2/Lock");
        Assert.True(Shown(Tips + "Tip2/Lock"));
        // With a video ready, clicking Tip1 opens it and stores tipslevel1_0 as 1.
        Click(Tips + "Tip1/Lock");
        Assert.False(Shown(Tips + "Tip1/Lock"));
        Assert.Equal(1, PlayerPrefs.GetInt("tipslevel1_0"));
        Click(Tips + "Tip2/Lock");
        Assert.False(Shown(Tips + "Tip2/Lock"));
        // After the reload Tip2 is still open and Tip3 still locked, so the opened hints persist.
        Scene.Load();
        Click("Canvas/Menu/Levels/1", "Canvas/Game/Hint");
        Assert.False(Shown(Tips + "Tip2/Lock"));
        Assert.True(Shown(Tips + "Tip3/Lock"));
    }

    [Fact]
    public void Hints_WithoutAVideoOpenNoAds_AndALevelWithoutHintsHasNone()
    {
        // Progress 3 makes level 4 playable later in this test.
        PlayerPrefs.SetInt("nowlockLevel", 3);
        Scene.Load();
        Click("Canvas/Menu/Levels/1", "Canvas/Game/Hint");
        // With no rewarded video ready, the click shows the NoAds panel and the lock stays.
        ADManager.instance.IsRewardVideoReady = false;
        Click(Tips + "Tip1/Lock");
        Assert.True(Shown("Canvas/Game/NoAds"));
        Assert.True(Shown(Tips + "Tip1/Lock"));
        // The win panel's hint button opens nothing either, and nothing is saved for the hint.
        Click(Level1 + "/Exit", "Canvas/Game/Win/Hint");
        Assert.False(Shown("Canvas/Game/Win/Tip"));
        Assert.Equal(0, PlayerPrefs.GetInt("tipslevel1_0"));
        ADManager.instance.IsRewardVideoReady = true;
        // Level 4 has no hints, so all four rows are hidden, and even with a video ready the win
        // hint opens nothing.
        Click("Canvas/Game/Win/Menu", "Canvas/Menu/Levels/4", "Canvas/Game/Hint");
        Assert.All(Enumerable.Range(1, 4), i => Assert.False(Shown(Tips + "Tip" + i)));
        Click(Level1 + "/Exit", "Canvas/Game/Win/Hint");
        Assert.False(Shown("Canvas/Game/Win/Tip"));
        Assert.Equal(0, PlayerPrefs.GetInt("tipslevel4_0"));
    }

    [Fact]
    public void WinPanelHint_OpensTheNextHint_AndTheHintPopupShowsItOpen()
    {
        // The win panel's hint button opens the next locked hint and shows its text; the level's
        // hint popup then shows Tip1 already open.
        Click("Canvas/Menu/Levels/1", Level1 + "/Exit", "Canvas/Game/Win/Hint");
        Assert.True(Shown("Canvas/Game/Win/Tip"));
        Assert.Equal("Tip\nThe key lies by the wall.", Text("Canvas/Game/Win/Tip/Panel/Frame/Text"));
        Click("Canvas/Game/Hint");
        Assert.False(Shown(Tips + "Tip1/Lock"));
    }

    [Fact]
    public void EndingsGallery_ShowsUnlockedEndings_ClearsTheirBadges_AndHintsAtLockedOnes()
    {
        const string Root = "Canvas/Menu/Endings/Root/";
        // Winning level 1 unlocks ending 1, which puts a New badge on the endings button.
        Click("Canvas/Menu/Levels/1", Level1 + "/Exit", "Canvas/Game/Win/Menu");
        Assert.True(Shown("Canvas/Menu/OpenEndings/New"));
        Click("Canvas/Menu/OpenEndings");
        // Gallery children are numbered from 0, so ending 1 sits at 0; locked entries hide their
        // picture.
        Assert.Equal("ending1", Image(Root + "0/Picture").sprite.name);
        Assert.True(Shown(Root + "0/New"));
        Assert.False(Shown(Root + "1/Picture"));
        // Opening an unlocked ending plays clip 0, shows its text and clears both its badge and
        // the menu badge.
        Click(Root + "0");
        Assert.Same(SoundController.instance.acs[0], Playing);
        Assert.Equal("You walked out through the front door.", Text("Canvas/Menu/Endings/Show/Panel/Text"));
        Assert.False(Shown(Root + "0/New"));
        Assert.False(Shown("Canvas/Menu/OpenEndings/New"));
        // A locked ending shows a hint for how to reach it instead.
        Click(Root + "1");
        Assert.Equal("Tip:\nClear the second room.", Text("Canvas/Menu/Endings/Tip/Panel/Text"));
    }

    [Fact]
    public void ItemsGallery_UnlocksPickedUpItems_AndClearsTheirBadge()
    {
        const string Root = "Canvas/Menu/Items/Root/";
        // Only the key was picked up, so entry 1 stays locked and opens no Show panel, while the
        // key's entry 0 carries a New badge.
        Click("Canvas/Menu/Levels/1", Level1 + "/Key", Level1 + "/Exit", "Canvas/Game/Win/Menu");
        Assert.True(Shown("Canvas/Menu/OpenItems/New"));
        Click("Canvas/Menu/OpenItems", Root + "1");
        Assert.False(Shown("Canvas/Menu/Items/Show"));
        Assert.True(Shown(Root + "0/New"));
        Click(Root + "0");
        Assert.Equal("A small brass key.", Text("Canvas/Menu/Items/Show/Panel/Text"));
        Assert.False(Shown(Root + "0/New"));
        Assert.False(Shown("Canvas/Menu/OpenItems/New"));
    }

    [Fact]
    public void RatingPrompt_StarsSetTheRating_AndOnlyFiveStarsOpenTheStorePage()
    {
        // A win opens the rating prompt, whose Confirm button is disabled until a star is chosen.
        Click("Canvas/Menu/Levels/1", Level1 + "/Exit");
        Assert.False(Scene.Find(Feedback + "Confirm").GetComponent<Button>().interactable);
        Click(Feedback + "Stars/Star3");
        // Choosing star 3 sets the alpha of stars 1 to 3 to 1 and of the rest to 0.
        Assert.Equal(new[] { 1f, 1f, 1f, 0f, 0f }, Enumerable.Range(1, 5).Select(i => Image(Feedback + "Stars/Star" + i).color.a));
        // Fewer than five stars close the prompt without opening any URL.
        Assert.DoesNotContain("OpenURL", Log(() => Click(Feedback + "Confirm")));
        Assert.False(Shown("Canvas/Feedback"));
        // Publishing a FeedbackMessage reopens the prompt without another win.
        MessageBroker.Default.Publish(new FeedbackPanelController.FeedbackMessage());
        Click(Feedback + "Stars/Star5");
        // Five stars open the store page, and after that a further message no longer shows the
        // prompt.
        Assert.Contains("OpenURL: https://store.example/rate-this-game", Log(() => Click(Feedback + "Confirm")));
        MessageBroker.Default.Publish(new FeedbackPanelController.FeedbackMessage());
        Assert.False(Shown("Canvas/Feedback"));
    }

    [Fact]
    public void RatingPrompt_ShowsAtMostThreeTimes_CountedInTheDatabase()
    {
        // The prompt shows for the first three messages only, and the reload at i == 2 shows that
        // the count survives Scene.Load.
        for (int i = 0; i < 4; i++)
        {
            if (i == 2)
                Scene.Load();
            MessageBroker.Default.Publish(new FeedbackPanelController.FeedbackMessage());
            Assert.Equal(i < 3, Shown("Canvas/Feedback"));
            Click(Feedback + "Close");
        }
    }

    [Fact]
    public void RemoveAds_IsRefusedUnpaid_AndOncePaidRemovesAdsForGood()
    {
        // The price label shows StandInStore.Price.
        Assert.Equal(StandInStore.Price, Text("Canvas/Menu/RemoveAds/Price"));
        // Without approval the purchase fails: OnPurchaseFailed is logged, no Buy panel opens and
        // ads stay on.
        Assert.Contains("OnPurchaseFailed", Log(() => Click("Canvas/Menu/RemoveAds")));
        Assert.False(Shown("Canvas/Buy"));
        Assert.True(Shown("Canvas/Menu/RemoveAds"));
        Assert.Equal(0, ADManager.instance.isDesAd);
        // An approved purchase sets isDesAd to 1 and hides the button, which stays hidden after a
        // reload.
        StandInStore.paymentApproved = true;
        Click("Canvas/Menu/RemoveAds");
        Assert.Equal(1, ADManager.instance.isDesAd);
        Assert.False(Shown("Canvas/Menu/RemoveAds"));
        Scene.Load();
        Assert.False(Shown("Canvas/Menu/RemoveAds"));
    }

    [Fact]
    public void Restore_IsOfferedOnlyOnIos_AndRestoresWhatWasBought()
    {
        // Off iOS the Restore button is hidden, and calling RestorePurchases directly publishes a
        // failed PurchaseResult; the using block ends the subscription.
        Assert.False(Shown("Canvas/Menu/Restore"));
        InAppPurchseController.PurchaseResult result = null;
        using (MessageBroker.Default.Receive<InAppPurchseController.PurchaseResult>().Subscribe(r => result = r))
            GameSceneManager.instance.RestorePurchases();
        Assert.False(result.result);
        // On iPhone a purchase is made and then PlayerPrefs is wiped, which brings the button
        // back. Restore then removes it again and writes desAd as 1, without opening the Buy
        // panel.
        Application.platform = RuntimePlatform.IPhonePlayer;
        StandInStore.paymentApproved = true;
        Scene.Load();
        Click("Canvas/Menu/RemoveAds");
        PlayerPrefs.DeleteAll();
        Scene.Load();
        Assert.True(Shown("Canvas/Menu/RemoveAds"));
        Click("Canvas/Menu/Restore");
        Assert.False(Shown("Canvas/Menu/RemoveAds"));
        Assert.Equal(1, PlayerPrefs.GetInt("desAd"));
        Assert.False(Shown("Canvas/Buy"));
    }
}
