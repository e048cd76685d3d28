using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    static Session InOptions(string platform = null)
    {
        Session s = Session.OneLevel();
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
        Settings.SetLevelCompleted("Earlier");
        s.Begin();
        s.Do("press Menu", "wait 1", "press Options", "wait 1");
        return s;
    }

    static bool PurchaseButtonWorks { get { return GameObject.FindGameObjectsWithTag("Untagged").Single(g => g.name == "Purchase").GetComponent<Button>().interactable; } }

    // An unpaid purchase goes through the dialog and please-wait to the failure message and
    // back to the options, and the game stays locked.
    [Fact]
    public void PurchaseFailsUnpaidAndReturnsToOptions()
    {
        using (Session s = InOptions())
        {
            s.Do("press Purchase", "wait 1");
            Assert.Contains("Unlock all drawings and remove the ads for $1.99.", s.Look().Texts);
            Assert.DoesNotContain("Restore purchase", s.Look().Texts);
            s.Do("press Buy", "wait 0.5");
            Assert.Contains("Please wait ...", s.Look().Texts);
            s.Do("wait 1.5");
            Assert.Contains("The purchase did not go through. Nothing was charged.", s.Look().Texts);
            s.Do("press OK", "wait 1");
            Assert.Equal(Game.GameState.OPTIONS, Game.State);
            Assert.False(Settings.GetUnlocked());
            Assert.Contains("Free version", s.Look().Texts);
            Assert.True(PurchaseButtonWorks);
        }
    }

    // Where the platform is not Android the purchase dialog offers the restore; a paid
    // purchase unlocks, thanks, and the status text and purchase button follow.
    [Fact]
    public void RestoreOffersAndPaidPurchaseUnlocks()
    {
        using (Session s = InOptions("IPhonePlayer"))
        {
            Assert.Contains("Already bought? Tap here to restore your purchase.", s.Look().Texts);
            s.Do("press Purchase", "wait 1", "press Restore purchase", "wait 2");
            Assert.False(Settings.GetUnlocked());
            Assert.Equal(Game.GameState.OPTIONS, Game.State);

            UnityPurchasing.PayForTests(true);
            s.Do("press Purchase", "wait 1", "press Buy", "wait 2");
            Assert.True(Settings.GetUnlocked());
            Assert.Contains("Thank you for your purchase! All drawings are unlocked and the ads are gone.", s.Look().Texts);
            s.Do("press OK", "wait 1");
            Assert.Equal(Game.GameState.OPTIONS, Game.State);
            Assert.Contains("Full version - thank you!", s.Look().Texts);
            Assert.False(PurchaseButtonWorks);
        }
    }

    static Session AtPaywall()
    {
        Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Two.png", Drawing.Simple()));
        Settings.DebugSetCompletedLevelCount(20);
        s.Begin();
        Game.LevelIndex = 5;
        s.ShootAtTarget(3);
        return s;
    }

    // From 20 completed levels the locked game shows the paywall every fifth load; a
    // failed purchase shows it again, and an ad lets the loading go on.
    [Fact]
    public void PaywallHoldsTheLoadUntilAnAd()
    {
        using (Session s = AtPaywall())
        {
            Assert.Equal(Game.GameState.DIALOG, Game.State);
            Assert.Equal("One", Game.instance.file.name);
            string paywall = "You have completed 21 drawings. From 20 completed drawings on, the free version asks you every few drawings to watch an ad or to unlock the full game for $1.99.";
            Assert.Contains(paywall, s.Look().Texts);

            s.Do("press Unlock", "wait 2", "press OK", "wait 1");
            Assert.Contains(paywall, s.Look().Texts);
            Assert.Equal("One", Game.instance.file.name);

            string ad = s.Do("press Watch an ad", "wait 3");
            Assert.Contains("Ad showing", ad);
            Assert.Equal("Two", Game.instance.file.name);
            Assert.Equal(Game.GameState.PLAYING, Game.State);
        }
    }

    // The rate dialog opens the store page or a mail; past 20 completed levels the rate box
    // shows every eleventh load, the first one included.
    [Fact]
    public void RateOpensTheStoreOrAMail()
    {
        using (Session s = InOptions())
        {
            Assert.Contains("Open URL: market://details?id=", s.Do("press Rate", "wait 1", "press Rate", "wait 1"));
            Assert.True(Settings.GetRatedInStore(0));
            Assert.Contains("Open URL: mailto:", s.Do("press Rate", "wait 1", "press Write a mail", "wait 1"));
        }
        using (Session s = Session.OneLevel())
        {
            Settings.DebugSetCompletedLevelCount(21);
            s.Begin();
            Assert.Contains("Rate box: Rate the game | Do you enjoy the game?", s.Output);
            Assert.Equal("One", Game.instance.file.name);
        }
    }

    // With consent, events go out on load and win and ads may be personal; without it,
    // none go out and ads ask for non-personal ones. An unset choice asks on the menu.
    [Fact]
    public void ConsentGovernsAnalyticsAndAds()
    {
        using (Session s = Session.OneLevel())
        {
            s.Begin();
            s.ShootAtTarget(3);
            Assert.Contains("Analytics event: Level loaded count=0, level=One", s.Output);
            Assert.Contains("Analytics event: Level finished count=1, level=One", s.Output);
            Assert.Contains("with npa=0", s.Output);
        }
        using (Session s = Session.OneLevel())
        {
            Settings.SetNPA(Settings.NPA_DECLINE);
            s.Begin();
            s.ShootAtTarget(3);
            Assert.DoesNotContain("Analytics event: Level", s.Output);
            Assert.Contains("with npa=1", s.Output);
            Assert.True(UnityEngine.Analytics.Analytics.limitUserTracking);
        }
        using (Session s = Session.OneLevel())
        {
            Settings.SetNPA(Settings.NPA_NOT_SET);
            Settings.SetLevelCompleted("Earlier");
            s.Begin();
            s.Do("press Menu", "wait 1");
            Assert.Contains("Allow", s.Look().Texts);
            Assert.Contains("Analytics event: NPA allow=True", s.Do("press Allow", "wait 1"));
            Assert.Equal(Settings.NPA_ALLOW, Settings.GetNPA());
        }
    }
}
