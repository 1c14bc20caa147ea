/*
 * Plays the level flow through clicks on a freshly loaded scene and then reads the results back.
 * The results checked are PlayerPrefs values, which objects are active, label texts and the
 * images' sprites and colours. Each test starts from the SceneTest constructor, so progress is
 * zero and the language is English unless the test changes them and calls Scene.Load.
 */
using System;
using UnityEngine;
using Xunit;

// Level select, playing a level, the bag, winning.
public class LevelTests : SceneTest
{
    [Fact]
    public void LevelSelect_OpensTheNextLevel_MarksPassedOnes_AndLightsTheEndLevelOnlyWhenNext()
    {
        // With no saved progress, only level 1 takes raycasts, so the click on level 2 further
        // down must leave the game canvas hidden.
        Assert.True(Image("Canvas/Menu/Levels/1").raycastTarget);
        Assert.False(Image("Canvas/Menu/Levels/2").raycastTarget);
        Assert.Equal("Level 2", Text("Canvas/Menu/Levels/2/Label/Text"));
        Assert.True(Shown("Canvas/Menu/Title/en"));
        Click("Canvas/Menu/Levels/2");
        Assert.False(Shown("Canvas/Game"));
        // The menu reads nowlockLevel only when the scene loads, so the value is set first and the
        // scene is then reloaded; 1 marks level 1 as passed and opens level 2.
        PlayerPrefs.SetInt("nowlockLevel", 1);
        Scene.Load();
        Assert.True(Shown("Canvas/Menu/Levels/1/Pass"));
        Assert.True(Image("Canvas/Menu/Levels/2").raycastTarget);
        Assert.False(Shown("Canvas/Menu/Levels/2/Pass"));
        // Level 3 lies beyond the next playable level, so it stays dimmed with a red channel of
        // 0.7.
        Assert.Equal(0.7f, Image("Canvas/Menu/Levels/3").color.r);
        Assert.False(Image("Canvas/Menu/Levels/30").raycastTarget);
        // At 29 the final level 30 becomes the next one and lights up, where at 1 it stayed dark.
        PlayerPrefs.SetInt("nowlockLevel", 29);
        Scene.Load();
        Assert.True(Image("Canvas/Menu/Levels/30").raycastTarget);
    }

    [Fact]
    public void Texts_FollowTheSystemLanguage()
    {
        // The language is read when the scene loads, so every language change here is followed by
        // Scene.Load.
        Application.systemLanguage = SystemLanguage.Japanese;
        Scene.Load();
        Assert.Equal("レベル 1", Text("Canvas/Menu/Levels/1/Label/Text"));
        Assert.True(Shown("Canvas/Menu/Title/jp"));
        Assert.False(Shown("Canvas/Menu/Title/en"));
        Click("Canvas/Menu/Levels/1", "Canvas/Game/Hint");
        Assert.Equal("ヒント\n鍵は壁のそばにある。", Text(Tips + "Tip1/Text"));
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        Scene.Load();
        Assert.Equal("第 1 关", Text("Canvas/Menu/Levels/1/Label/Text"));
        Click("Canvas/Menu/OpenEndings", "Canvas/Menu/Endings/Root/0");
        Assert.Equal("提示:\n通关第一个房间。", Text("Canvas/Menu/Endings/Tip/Panel/Text"));
    }

    [Fact]
    public void PlayingALevel_ShowsItWithItsBag_AndAnotherLevelReplacesIt()
    {
        // Log captures console output during the click; the analytics event for entering level 1
        // is written there.
        Assert.Contains("analytics: 进入关卡 关卡=第1关", Log(() => Click("Canvas/Menu/Levels/1")));
        Assert.False(Shown("Canvas/Menu"));
        Assert.True(Shown(Level1));
        // Entering the level builds the bag's slots, and the first child is i5(Clone), the slot
        // the full-bag test later fills with a combined item.
        Assert.Equal("i5(Clone)", Scene.Find(Level1 + "/Bag/Slots").GetChild(0).name);
        var gsm = GameSceneManager.instance;
        // The floor colour must be an entry of color1, and the right wall must use the color2
        // entry at that same index, so the two arrays act as paired palettes.
        int palette = Array.IndexOf(gsm.color1, Image(Level1 + "/Floor").color);
        Assert.True(palette >= 0);
        Assert.Equal(gsm.color2[palette], Image(Level1 + "/WallR").color);
        // Going back to the menu and opening level 2 must replace level 1, leaving exactly one
        // child under Scene.
        Click(Level1 + "/Exit", "Canvas/Game/Win/Menu", "Canvas/Menu/Levels/2");
        var scene = Scene.Find("Canvas/Game/Scene");
        Assert.Equal(1, scene.childCount);
        Assert.Equal("Level2(Clone)", scene.GetChild(0).name);
    }

    [Fact]
    public void Bag_PicksUpItems_AndUsesTheSelectedOne()
    {
        // Each pickup fills the next slot (key into i1, gem into i2), shows the Get panel and
        // records itemislock2 as 1.
        Click("Canvas/Menu/Levels/1", Level1 + "/Key", Level1 + "/Gem");
        Assert.Equal("key", Image(Slots + "i1(Clone)").sprite.name);
        Assert.Equal("gem", Image(Slots + "i2(Clone)").sprite.name);
        Assert.True(Shown(Level1 + "/Bag/Get"));
        Assert.Equal(1, PlayerPrefs.GetInt("itemislock2"));
        // Using the selected gem on the door removes it from items and hides its slot, leaving
        // only id 0, the key.
        Click(Slots + "i2(Clone)", Level1 + "/Door");
        Assert.Equal(new[] { 0 }, BagCon.instance.items);
        Assert.False(Shown(Slots + "i2(Clone)"));
    }

    [Fact]
    public void Bag_DropsAPickupWhenFull_UsesTheCombinedSlot_AndIgnoresItemsItLacks()
    {
        // Four keys fill the four slots, so the gem is not stored; it appears in the Get panel
        // instead.
        Click("Canvas/Menu/Levels/1", Level1 + "/Key", Level1 + "/Key", Level1 + "/Key", Level1 + "/Key", Level1 + "/Gem");
        var bag = BagCon.instance;
        Assert.Equal(new[] { 0, 0, 0, 0 }, bag.items);
        Assert.Equal("gem", Image(Level1 + "/Bag/Get/Panel/Item").sprite.name);
        // Setting hcItem and calling UpdateShow(2) by hand puts the lamp sprite into the combined
        // slot i5.
        bag.hcItem = 2;
        bag.UpdateShow(2);
        Assert.Equal("lamp", Image(Slots + "i5(Clone)").sprite.name);
        // The bag holds no item with id 1, so the door click leaves all four items in place and
        // resets selectItem to 999.
        bag.selectItem = 1;
        Click(Level1 + "/Door");
        Assert.Equal(4, bag.items.Count);
        Assert.Equal(999, bag.selectItem);
        Assert.True(Shown(Slots + "i5(Clone)"));
        // UseItem(2) consumes the combined item, which hides i5 and resets hcItem to 999.
        bag.UseItem(2);
        Assert.False(Shown(Slots + "i5(Clone)"));
        Assert.Equal(999, bag.hcItem);
    }

    [Fact]
    public void Winning_UnlocksTheEnding_RaisesProgress_AndGoesOnToTheNextLevel()
    {
        // A win plays clip 7, unlocks ending 1, raises progress to 1, opens the rating prompt and
        // hides the level's movement controls and bag.
        Click("Canvas/Menu/Levels/1", Level1 + "/Exit");
        Assert.Same(SoundController.instance.acs[7], Playing);
        Assert.Equal(1, PlayerPrefs.GetInt("endislock1"));
        Assert.Equal(1, PlayerPrefs.GetInt("nowlockLevel"));
        Assert.True(Shown("Canvas/Feedback"));
        Assert.Equal("ending1", Image("Canvas/Game/Win/Ending").sprite.name);
        Assert.False(Shown(Level1 + "/MoveCon"));
        Assert.False(Shown(Level1 + "/Bag"));
        // Next closes the win panel and loads level 2 into the scene.
        Click("Canvas/Game/Win/Next");
        Assert.False(Shown("Canvas/Game/Win"));
        Assert.True(Shown("Canvas/Game/Scene/Level2(Clone)"));
    }

    [Fact]
    public void Winning_WaitsWhileADeathOrWinIsUnderWay()
    {
        Click("Canvas/Menu/Levels/1");
        // While duseDieOrWin is set, the win panel is held back, and a full second passes without
        // it showing. Once the flag clears, the panel still needs more than 0.3 s and appears
        // within 0.8 s.
        BagCon.instance.duseDieOrWin = true;
        Click(Level1 + "/Exit");
        Scene.Run("wait 1");
        Assert.False(Shown("Canvas/Game/Win"));
        BagCon.instance.duseDieOrWin = false;
        Scene.Run("wait 0.3");
        Assert.False(Shown("Canvas/Game/Win"));
        Scene.Run("wait 0.5");
        Assert.True(Shown("Canvas/Game/Win"));
    }

    [Fact]
    public void Progress_NeverDrops_AndNextStopsAtTheLastLevel()
    {
        // Level 30's path shows it loads the Level3 prefab. Winning it sets progress to 30, and
        // Next at the last level keeps the win panel open without adding a level. Winning level 1
        // afterwards must not lower progress back to 1.
        PlayerPrefs.SetInt("nowlockLevel", 29);
        Scene.Load();
        Click("Canvas/Menu/Levels/30", "Canvas/Game/Scene/Level3(Clone)/Exit", "Canvas/Game/Win/Next");
        Assert.Equal(30, PlayerPrefs.GetInt("nowlockLevel"));
        Assert.True(Shown("Canvas/Game/Win"));
        Assert.Equal(1, Scene.Find("Canvas/Game/Scene").childCount);
        Click("Canvas/Game/Win/Menu", "Canvas/Menu/Levels/1", Level1 + "/Exit");
        Assert.Equal(30, PlayerPrefs.GetInt("nowlockLevel"));
    }
}
