/*
 * Drives the Menu scene through Game.Load, messages sent with Game.Do and simulated time, then
 * checks active objects, label texts, saved PlayerPrefs, the currency held by
 * RewardedVideoController and the sound log in AudioSource.History. Each test begins with
 * Game.Load("Menu"), and passing keepSaves: true reloads while keeping saved prefs, which is how
 * each test checks that progress survives a restart. The first group walks one user task per test,
 * and the second pins down the rules those tasks rely on. Game.Seconds and Game.Frames advance the
 * scene so that delayed, timed and end-of-frame effects show before an assertion reads them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>Shared helpers in the start's "Menu" scene, and the rules they rest on.</summary>
    public class SharedTests
    {
        /// <summary>
        /// Shortcut to the controller whose currency field every money assertion reads.
        /// </summary>
        static RewardedVideoController Rvc => RewardedVideoController.Instance;
        /// <summary>
        /// Looks up an achievement row by its type suffix, so "TimeInGame" resolves to the object
        /// "Achieve_TimeInGame".
        /// </summary>
        static Achieve Achieve(string type) => Game.Get<Achieve>("Achieve_" + type);
        /// <summary>
        /// Sends OnClick to the row's "_Get" button, which is the claim a tap would make.
        /// </summary>
        static void Claim(string type) => Game.Do("send Achieve_" + type + "_Get OnClick");
        /// <summary>
        /// True once Host.Find no longer finds the name, which is how destroyed windows, toasts and
        /// sound objects are checked.
        /// </summary>
        static bool Gone(string name) => Host.Find(name) == null;
        /// <summary>
        /// Counts log lines that start with "play " plus the prefix, so Plays("Click") also counts
        /// "Click on AudioPlayerLoop (loop)", and a longer prefix is needed to tell sources apart.
        /// </summary>
        static int Plays(string start) => AudioSource.History.Count(l => l.StartsWith("play " + start));
        /// <summary>A sound player's try-out button, "PLAYER_CALL".</summary>
        static void Try(string player, string call) => Game.Do("send " + player + "_" + call + " OnClick");

        // ---- one test per job ----

        [Fact]
        public void ShopLock_TooLittleRefused_EnoughBuysForGood()
        {
            // The scene starts with a balance of 3000, and the price rule test gives SkinItem_1 a
            // price of 2500 and SkinItem_2 a price of 4750.
            Game.Load("Menu");
            Assert.Equal("3000", Game.Text("CurrencyLabel"));

            // 4750 is more than 3000, so the test expects a Deny sound, a lock that stays in place
            // and an unchanged balance.
            Game.Do("send SkinItem_2_Lock OnClick");
            Assert.Equal(1, Plays("Deny"));
            Assert.True(Active("SkinItem_2_Lock"));
            Assert.Equal(3000, Rvc.currency);

            // 3000 - 2500 leaves 500, and one second is allowed for the unlock to finish before
            // anything is checked.
            Game.Do("send SkinItem_1_Lock OnClick");
            Game.Seconds(1);
            Assert.False(Active("SkinItem_1_Lock"));
            // SkinItem_1 is saved under the key lockitem_2; the shown tests pair the item index
            // with a key one higher (SkinItem_3 is saved under lockitem_4).
            Assert.Equal(1, PlayerPrefs.GetInt("lockitem_2"));
            Assert.Equal("500", Game.Text("CurrencyLabel"));
            Assert.Equal(1, Plays("Success"));
            AssertNoExceptions();
        }

        [Fact]
        public void AdLockNotShown_FreeRewardPaid_VideoRewardRefused()
        {
            Game.Load("Menu");
            // SkinItem_3 is bought with ads rather than coins, so a tap opens a confirmation
            // dialog instead of charging a price.
            Game.Do("send SkinItem_3_Lock OnClick");
            Assert.True(Active("SimpleLockDialog"));
            // No video is ready here, so accepting is refused with Deny, and the dialog closes
            // while the item stays locked and unsaved.
            Game.Do("send SimpleLockDialogYes OnClick");
            Assert.Equal(1, Plays("Deny"));
            Assert.False(Active("SimpleLockDialog"));
            Assert.True(Active("SkinItem_3_Lock"));
            Assert.NotEqual(1, PlayerPrefs.GetInt("lockitem_4"));

            // The free reward pays 500, taking the balance from 3000 to 3500 once a frame has
            // passed after the yes button.
            Game.Do("send FreeRewardItem OnClick");
            Assert.Equal("+500", Game.Text("RewardAmountLabelFree"));
            Game.Do("send RewardDialogFreeYes OnClick");
            Game.Frames(1);
            Assert.Equal(3500, Rvc.currency);
            Assert.False(Active("RewardDialogFree"));
            Assert.False(Active("FreeRewardItem_Ready"));
            // After a claim the free item waits out a 120 s period, so its countdown reads 2m:00s
            // or 1m:59s depending on how much time has already gone.
            Assert.Matches(@"^[12]m:\d\ds$", Game.Text("FreeRewardItem_TimeLeft"));

            // The video reward offers +2000, but with no video ready the yes button is refused,
            // the balance stays at 3500 and the item stays ready.
            Game.Do("send VideoRewardItem OnClick");
            Assert.Equal("+2000", Game.Text("RewardAmountLabel"));
            Game.Do("send RewardDialogYes OnClick");
            Assert.Equal(2, Plays("Deny"));
            Assert.False(Active("RewardDialog"));
            Assert.Equal(3500, Rvc.currency);
            Assert.True(Active("VideoRewardItem_Ready"));
            AssertNoExceptions();
        }

        [Fact]
        public void TimeInGameReached_IndicatorShown_ClaimPaysAndMovesOn()
        {
            Game.Load("Menu");
            Assert.False(Active("AchievementsIndicator"));
            // The TimeInGame goal is one minute, so after 61 s the first tier is reached and the
            // achievements indicator lights up.
            Game.Seconds(61);
            Assert.True(Active("AchievementsIndicator"));
            Assert.Equal("Time in game: 0:01:00/0:01:00", Achieve("TimeInGame").label.text);

            Game.Do("send AchievementsButton OnClick");
            Assert.True(Active("AchievementsWindow"));
            Claim("TimeInGame");
            Game.Frames(1);
            // Claiming the first TimeInGame tier pays 100 (3000 to 3100), plays AddReward once and
            // moves the goal on to ten minutes.
            Assert.Equal(3100, Rvc.currency);
            Assert.Equal(1, Plays("AddReward"));
            Assert.Equal("Time in game: 0:01:00/0:10:00", Achieve("TimeInGame").label.text);
            // With nothing left to claim, both the claim button and the indicator are expected to
            // go away.
            Assert.False(Active("Achieve_TimeInGame_Get"));
            Assert.False(Active("AchievementsIndicator"));
            AssertNoExceptions();
        }

        [Fact]
        public void HighRating_LightsStarsOpensStoreAndDestroysWindow()
        {
            Game.Load("Menu");
            Game.Do("send RateButton OnClick");
            // The rate window is created as a clone, so a frame is allowed before its "(Clone)"
            // object is looked up.
            Game.Frames(1);
            Assert.True(Active("RateWindow(Clone)"));
            Assert.Equal("Do you like the game? Rate it!", Game.Text("RateWindowText"));

            // Five stars first shows the thanks text; half a second later the stars are still
            // lighting up (the third is lit), and no store link has been opened yet.
            Game.Do("send Star_5 OnClick");
            Assert.Equal("Thank you!", Game.Text("RateWindowThanks"));
            Assert.True(Active("RateWindowThanks"));
            Game.Seconds(0.5f);
            Assert.True(Active("Star_3_On"));
            Assert.Empty(Application.OpenedURLs);
            // By 1.7 s in total, exactly one URL has been opened, the Android store field of
            // StarsRateController, and the window has been destroyed.
            Game.Seconds(1.2f);
            Assert.Equal(new[] { Game.Get<StarsRateController>("StarsRateController").andoidURL }, Application.OpenedURLs);
            Assert.True(Gone("RateWindow(Clone)"));
            AssertNoExceptions();
        }

        [Fact]
        public void HighRating_OnIPhone_OpensTheIOSStore()
        {
            Game.Load("Menu");
            // Application.platform is set for the whole process, so the finally block puts it back
            // to Android for the tests that run afterwards.
            Application.platform = RuntimePlatform.IPhonePlayer;
            try
            {
                Game.Do("send RateButton OnClick");
                Game.Do("send Star_5 OnClick");
                Game.Seconds(2);
                Assert.Equal(new[] { Game.Get<StarsRateController>("StarsRateController").iosURL }, Application.OpenedURLs);
            }
            finally { Application.platform = RuntimePlatform.Android; }
        }

        [Fact]
        public void FlagWindow_OpenedOnce_Closed_Destroyed()
        {
            Game.Load("Menu");
            Game.Do("send SelectFlagButton OnClick");
            // The window is held by reference so the test can show that closing and reopening
            // reuse the same instance rather than creating a second one.
            GameObject window = Game.Find("SelectFlagWindow(Clone)");
            Assert.True(window.activeSelf);
            Assert.Same(Game.Find("WindowsParent").transform, window.transform.parent);

            Game.Do("send SelectFlagWindowClose OnClick");
            Assert.False(window.activeSelf);
            Game.Do("send SelectFlagButton OnClick");
            Assert.True(window.activeSelf);
            // Reopening after a close must not add another clone: exactly one object with this
            // name exists.
            Assert.Equal(1, Host.All.Count(g => g.name == "SelectFlagWindow(Clone)"));

            Game.Do("send SelectFlagWindowDestroy OnClick");
            // Unity destroys objects at the end of the frame, so a frame passes before checking;
            // the comparison to null uses Unity's destroyed-object equality.
            Game.Frames(1);
            Assert.True(window == null);
            // Once the old window is destroyed, the same button creates a new one.
            Game.Do("send SelectFlagButton OnClick");
            Assert.True(Active("SelectFlagWindow(Clone)"));
            AssertNoExceptions();
        }

        /// <summary>
        /// Both player components must behave the same, so every step below runs once for each.
        /// </summary>
        [Theory]
        [InlineData("AudioPlayer")]
        [InlineData("SoundPlayer")]
        public void SoundPlayer_OneShotLoopsDelayStopMutePitchVolume(string player)
        {
            Game.Load("Menu");
            Try(player, "Play_Click");
            Assert.Contains(AudioSource.History, l => l.StartsWith("play Click on") && l.EndsWith("(one shot)"));

            // An unnamed loop plays on the player's own "Loop" source, while a postfixed loop gets
            // its own LoopSoundObject_ object, which StopLoopWithPostfix destroys by the next
            // frame.
            Try(player, "Loop_Music");
            Assert.Contains("play Music on " + player + "Loop (loop)", AudioSource.History);
            Try(player, "LoopWithPostfix_Rain");
            Assert.Contains("play Rain on LoopSoundObject_Rain (loop)", AudioSource.History);
            Try(player, "StopLoopWithPostfix_Rain");
            Try(player, "StopLoop");
            Game.Frames(1);
            Assert.True(Gone("LoopSoundObject_Rain"));
            Assert.Contains("stop Music on " + player + "Loop", AudioSource.History);

            // The delayed loop has not started at 1.5 s but has started by 2.1 s, so its delay
            // falls between the two; by then the one-shot object from the first click is gone.
            Try(player, "DelayedLoop_Click");
            Game.Seconds(1.5f);
            Assert.Equal(0, Plays("Click on " + player + "Loop"));
            Game.Seconds(0.6f);
            Assert.Equal(1, Plays("Click on " + player + "Loop (loop)"));
            Assert.True(Gone("OneShotObject_Click"));

            // Mute must reach both the loop source and the main source, while pitch and volume are
            // checked on the loop source.
            Try(player, "Mute");
            Try(player, "Pitch_1.5");
            Try(player, "Volume_0.5");
            AudioSource loop = Game.Get<AudioSource>(player + "Loop");
            Assert.True(loop.mute && Game.Get<AudioSource>(player).mute);
            Assert.Equal((1.5f, 0.5f), (loop.pitch, loop.volume));
            AssertNoExceptions();
        }

        [Fact]
        public void ClosePopup_PaletteDragStop_LoadLevel_ToastFades()
        {
            Game.Load("Menu");
            Game.Do("send ClosePopupButton OnClick");
            Assert.False(Active("Popup"));
            Game.Do("send PaletteDragOut OnDragOut");
            // Dragging out of the palette must stop the scroll view from keeping its momentum.
            Assert.False(Game.Get<UIScrollView>("PaletteScrollView").mShouldMove);

            // The level button removes itself and loads a sheet in its place.
            Game.Do("send TortaVoButton OnClick");
            Assert.True(Gone("TortaVoButton"));
            Assert.NotNull(Host.Find("Sheet"));

            // The picture maker's save button shows its toast, which fades and goes.
            Game.Frames(1);
            Game.Do("send GalleryCell0 OnClick");
            Game.Do("send SaveDonePictureButton OnClick");
            // Two frames let the capture run and the toast appear; its text ends with the saved
            // image path, which is deleted so runs leave no files behind.
            Game.Frames(2);
            UILabel toast = Game.Get<UILabel>("Toast(Clone)");
            File.Delete(toast.text.Substring("Capture image at ".Length));
            Game.Seconds(0.5f);
            // Half a second in, the toast is expected to be about half faded, and by 1.1 s it has
            // been destroyed.
            Assert.InRange(toast.alpha, 0.4f, 0.6f);
            Game.Seconds(0.6f);
            Assert.True(Gone("Toast(Clone)"));
            AssertNoExceptions();
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void ShopPrices_FromRewardAmountsAndMultipliers_SimpleShowsAdCount()
        {
            Game.Load("Menu");
            Assert.Equal(2500, Game.Get<LockItem>("SkinItem_1").price);
            Assert.Equal("4750", Game.Text("SkinItem_2_PriceLabel"));
            // An ad-priced item hides its coin price and shows its ad count instead, one ad for
            // SkinItem_3.
            Assert.False(Active("SkinItem_3_Price"));
            Assert.True(Active("SkinItem_3_Ads"));
            Assert.Equal("1", Game.Text("SkinItem_3_AdsLabel"));
        }

        [Fact]
        public void Send_ReachesOnlyWhatATapReaches()
        {
            // Each message below targets a handler a tap does not reach directly, or a hidden
            // dialog's button, so none of them may unlock, pay or start a cooldown.
            Game.Load("Menu");
            Game.Do("send SkinItem_3 Unlock");
            Game.Do("send VideoRewardItem OnVideoShown");
            Game.Do("send FreeRewardItem OnVideoShown");
            Game.Do("send RewardedVideoController VideoReward");
            Game.Do("send RewardDialogFreeYes OnClick"); // the dialog is hidden
            Game.Frames(1);
            Assert.True(Active("SkinItem_3_Lock") && Active("FreeRewardItem_Ready"));
            Assert.Equal(3000, Rvc.currency);
            Assert.NotEqual(1, PlayerPrefs.GetInt("lockitem_4"));
        }

        [Fact]
        public void ShownVideo_UnlocksSimpleItemForGood_NoLeftoverRewardSound()
        {
            Game.Load("Menu");
            // A video reward the ad refused first: its reward sound must not wait for the next video.
            Game.Do("send VideoRewardItem OnClick");
            // This first video reward is refused because no ad is ready, and that refusal accounts
            // for the single Deny counted further down.
            Game.Do("send RewardDialogYes OnClick");
            Game.Do("send SkinItem_3_Lock OnClick");
            // Makes the next video show, so this time the simple lock dialog's yes button
            // succeeds.
            AdMob.ShowNextVideoForTest();
            Game.Do("send SimpleLockDialogYes OnClick");
            Game.Frames(1);
            Assert.False(Active("SimpleLockDialog"));
            Assert.False(Active("SkinItem_3_Lock"));
            Assert.False(Game.Find("SkinItem_3_Ads").activeInHierarchy);
            // Zero AddReward plays proves the refused reward's sound was not left waiting and
            // played when this later video was shown.
            Assert.Equal(1, Plays("Deny"));
            Assert.Equal(0, Plays("AddReward"));
            // An ad unlock costs no coins, so the balance stays at 3000 while lockitem_4 is saved
            // and the BuySkin achievement counts it.
            Assert.Equal(3000, Rvc.currency);
            Assert.Equal(1, PlayerPrefs.GetInt("lockitem_4"));
            Assert.Equal("Buy skins: 1/1", Achieve("BuySkin").label.text);

            Game.Load("Menu", keepSaves: true);
            Assert.False(Active("SkinItem_3_Lock"));
            Assert.False(Active("SkinItem_3_Ads"));
            AssertNoExceptions();
        }

        [Fact]
        public void TimeBasedItem_StaysUnavailableForItsPeriod()
        {
            Game.Load("Menu");
            Game.Do("send FreeRewardItem OnClick");
            Game.Do("send RewardDialogFreeYes OnClick");
            // A second tap during the cooldown must not open the dialog or pay again, so the
            // balance stays at 3500.
            Game.Do("send FreeRewardItem OnClick");
            Assert.False(Active("RewardDialogFree"));
            Assert.Equal(3500, Rvc.currency);

            Game.Load("Menu", keepSaves: true);
            Assert.True(Active("FreeRewardItem_Wait"));
            Game.Do("send FreeRewardItem OnClick");
            Assert.False(Active("RewardDialogFree"));

            // The period (120 s) passes.
            PlayerPrefs.SetString("TimeBasedItem_FreeRewardItem", DateTime.Now.AddSeconds(-121).ToBinary().ToString());
            Game.Frames(1);
            Assert.True(Active("FreeRewardItem_Ready"));
            Game.Do("send FreeRewardItem OnClick");
            Assert.True(Active("RewardDialogFree"));
        }

        [Theory]
        [InlineData(125f, "2m:05s")]
        [InlineData(3725f, "1h:02m")]
        public void SecondsToTime_MinutesUpToAnHourThenHours(float seconds, string text)
        {
            // 125 s is 2 minutes 5 seconds, shown as "2m:05s"; 3725 s is 1 hour, 2 minutes and 5
            // seconds, and from an hour up the seconds are dropped, giving "1h:02m".
            Assert.Equal(text, RewardedVideoController.SecondsToTime(seconds));
        }

        [Fact]
        public void Restart_KeepsBalanceUnlocksCrystalsAndClaimedTiers()
        {
            Game.Load("Menu");
            Game.Do("send SkinItem_1_Lock OnClick");
            Game.Do("send AchievementsButton OnClick");
            // Claiming the BuySkin tier after buying a skin pays one unit of custom currency,
            // saved under customcurrency.
            Claim("BuySkin");
            Assert.Equal(1, PlayerPrefs.GetInt("customcurrency"));

            Game.Load("Menu", keepSaves: true);
            // After a reload with saves kept, the 500 balance, the unlock, the custom currency and
            // the first lit tier dot all remain, and the second dot stays unlit.
            Assert.Equal("500", Game.Text("CurrencyLabel"));
            Assert.False(Active("SkinItem_1_Lock"));
            Assert.Equal(1, Pet.CustomCurrencyData.Instance.customCurrency);
            Assert.True(Achieve("BuySkin").dots[0].activeSelf);
            Assert.False(Achieve("BuySkin").dots[1].activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void DailyAchievements_CountSetOnTheManager_RolledFromPoolAndShown()
        {
            Game.Load("Menu");
            // Loading the scene again rebuilds it, and the changes below are made before its Start
            // runs on the next frame, so the daily roll sees them.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu"); // built again, before its Start
            AchieveManager am = AchieveManager.Instance;
            am.countDailyAchieves = 1;
            // Adds a pool entry with a three-unit goal and a reward of 50 so that the single
            // rolled daily achievement can be recognised by its type.
            am.allDailyAchieveInfos.Add(new AchieveManager.AchieveInfo { typeAchive = AchieveManager.TypeAchive.reserved_6, levels = new float[] { 3 }, rewards = new[] { 50 } });
            Game.Frames(1);
            Assert.Single(am.achieves_Daily);
            Assert.Equal(AchieveManager.TypeAchive.reserved_6, am.achieves_Daily[0].type);
            // The rolled row is expected to be parented under AchievesGrid, the same grid the
            // other rows use.
            Assert.Same(Game.Find("AchievesGrid").transform, am.achieves_Daily[0].transform.parent);
            AssertNoExceptions();
        }

        [Fact]
        public void TimeCounter_ReportsInBatchesOfSaveTime()
        {
            Game.Load("Menu");
            // Play time is reported in batches: at 9.5 s the label still reads zero, and by 10.5 s
            // one 10-second batch has been added.
            Game.Seconds(9.5f);
            Assert.Equal("Time in game: 0:00:00/0:01:00", Achieve("TimeInGame").label.text);
            Game.Seconds(1);
            Assert.Equal("Time in game: 0:00:10/0:01:00", Achieve("TimeInGame").label.text);
        }

        [Fact]
        public void CollectMoney_CountsGainsNotSpending()
        {
            Game.Load("Menu");
            Game.Do("send FreeRewardItem OnClick");
            Game.Do("send RewardDialogFreeYes OnClick");
            // Collect coins counts the 500 gained; spending 2500 on a skin leaves the balance at
            // 1000 but must not lower the count.
            Assert.Equal("Collect coins: 500/5000", Achieve("CollectMoney").label.text);
            Game.Do("send SkinItem_1_Lock OnClick");
            Assert.Equal(1000, Rvc.currency);
            Assert.Equal("Collect coins: 500/5000", Achieve("CollectMoney").label.text);
        }

        [Fact]
        public void Rating_BelowMinValue_ThanksThenCloses()
        {
            Game.Load("Menu");
            Game.Do("send RateButton OnClick");
            // Three stars is below the threshold for opening the store: no URL is opened, the
            // window is still there at 1.5 s and it is gone by 3 s.
            Game.Do("send Star_3 OnClick");
            Game.Seconds(1.5f);
            Assert.Empty(Application.OpenedURLs);
            Assert.False(Gone("RateWindow(Clone)"));
            Game.Seconds(1.5f);
            Assert.True(Gone("RateWindow(Clone)"));
        }

        [Fact]
        public void RateOffer_CloseKeepsWindow_DestroyReloads_OneRatingThenNoMoreOffers()
        {
            Game.Load("Menu");
            Game.Do("send RateButton OnClick");
            GameObject first = Game.Find("RateWindow(Clone)");
            // Close only hides the window, so the next tap shows the same instance again; Destroy
            // removes it at the end of the frame.
            Game.Do("send RateWindowClose OnClick");
            Assert.False(first.activeSelf);
            Game.Do("send RateButton OnClick");
            Assert.True(first.activeSelf);
            Game.Do("send RateWindowDestroy OnClick");
            Game.Frames(1);
            Assert.True(first == null);

            Game.Do("send RateButton OnClick");
            // Only the first star tap counts, so a later five-star tap neither lights more stars
            // nor opens the store.
            Game.Do("send Star_2 OnClick");
            Game.Do("send Star_5 OnClick");
            Game.Seconds(1);
            Assert.True(Active("Star_2_On"));
            Assert.False(Active("Star_3_On"));
            Game.Seconds(2);
            Assert.Empty(Application.OpenedURLs);
            Assert.True(Gone("RateWindow(Clone)"));
            // Once a rating has been given, the button opens no window, and this is still true
            // after a reload with saves kept.
            Game.Do("send RateButton OnClick");
            Assert.True(Gone("RateWindow(Clone)"));

            Game.Load("Menu", keepSaves: true);
            Game.Do("send RateButton OnClick");
            Assert.True(Gone("RateWindow(Clone)"));
        }

        [Theory]
        [InlineData("AudioPlayer")]
        [InlineData("SoundPlayer")]
        public void Loops_PlayingKept_StopCancelsDelayed_VolumeReachesNamedLoops(string player)
        {
            Game.Load("Menu");
            Try(player, "Loop_Music");
            // A second loop request while Music is already looping on the same source is ignored,
            // so Rain never plays there.
            Try(player, "Loop_Rain");
            Assert.Equal(0, Plays("Rain"));

            Try(player, "DelayedLoop_Click");
            // StopLoop also cancels a delayed loop that has not started yet, so Click never plays
            // within the next 3 s.
            Try(player, "StopLoop");
            Game.Seconds(3);
            Assert.Equal(0, Plays("Click"));

            Try(player, "LoopWithPostfix_Rain");
            // The volume change must reach postfixed loop objects as well as the player's own
            // sources.
            Try(player, "Volume_0.5");
            Assert.Equal(0.5f, Game.Get<AudioSource>("LoopSoundObject_Rain").volume);
        }

        [Fact]
        public void AudioPlayer_NamedLoopStartedTwice_StopsForGood()
        {
            Game.Load("Menu");
            Try("AudioPlayer", "LoopWithPostfix_Rain");
            // Starting the same named loop twice must leave nothing behind: a single stop removes
            // the object for good.
            Try("AudioPlayer", "LoopWithPostfix_Rain");
            Try("AudioPlayer", "StopLoopWithPostfix_Rain");
            Game.Frames(1);
            Assert.True(Gone("LoopSoundObject_Rain"));
            AssertNoExceptions();
        }

        [Fact]
        public void AudioPlayer_ClipOneShotWaitsForThePlayingOne_NamedOneDoesNot()
        {
            Game.Load("Menu");
            Try("AudioPlayer", "Play_Click");
            // A clip one-shot is skipped while the same clip is still playing, so the second
            // request adds no play.
            Try("AudioPlayer", "Play_Click");
            Assert.Equal(1, Plays("Click"));
            // The named one-shot plays even while Click is still sounding, bringing the count to
            // 2.
            Try("AudioPlayer", "PlaySound_Click");
            Assert.Equal(2, Plays("Click"));
            // After 1.1 s the first Click has finished, so Play_Click is accepted again and the
            // count reaches 3.
            Game.Seconds(1.1f);
            Try("AudioPlayer", "Play_Click");
            Assert.Equal(3, Plays("Click"));
        }
    }
}
