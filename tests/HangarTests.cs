/*
 * Exercises the hangar scene end to end through named scene objects and sent messages. A local
 * HTTP listener, started once per run, serves "/bomber" as 2048 bytes in two 1024-byte chunks and
 * pauses after each chunk until Release is set or five seconds pass. It answers every other path
 * with 404. Each test's constructor resets PlayerPrefs, billing, the IAP group and BUNDLES_URL,
 * then builds mission 0. The static helpers find objects, read labels and bars, send messages and
 * step frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

public class HangarTests {
    const string Url = "http://127.0.0.1:18765/";
    /// <summary>
    /// Once set it stays set for the rest of the run, so any download after the one in
    /// MissingAirplaneIsDownloadedWithProgressThenShown is no longer paused.
    /// </summary>
    static readonly ManualResetEventSlim Release = new ManualResetEventSlim();

    static HangarTests() {
        var listener = new HttpListener();
        listener.Prefixes.Add(Url);
        listener.Start();
        // IsBackground lets the endless accept loop end with the test process instead of keeping
        // it alive.
        new Thread(() => {
            while (true) {
                var context = listener.GetContext();
                var response = context.Response;
                // The declared 2048-byte length lets the client report a total before the body
                // arrives, which is how progress can read "1.00 / 2.0 KB" after the first chunk.
                if (context.Request.Url.AbsolutePath == "/bomber") response.ContentLength64 = 2048;
                else response.StatusCode = 404;
                // StatusCode starts at 200, so only "/bomber" gets a body; a 404 response writes
                // nothing and is closed at once.
                for (int i = 0; i < 2 && response.StatusCode == 200; i++) {
                    response.OutputStream.Write(new byte[1024], 0, 1024);
                    // The five-second timeout keeps the download finishing even in a test that
                    // never sets Release.
                    Release.Wait(5000);
                }
                response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public HangarTests() {
        PlayerPrefs.DeleteAll();
        BillingService.Pays = false;
        // Group 0 gives the default list order; one test rebuilds with group 2 to see the required
        // airplanes reorder.
        PlayerPrefs.SetInt("ABTestGroupiapPlanesGoFirst", 0);
        Environment.SetEnvironmentVariable("BUNDLES_URL", Url);
        Build(0);
    }

    static void Build(int mission) { HangarScene.Build(mission); }
    static GameObject Find(string name) { return HangarScene.Find(name); }
    static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }
    static float Bar(string name) { return Find(name).GetComponent<UIProgressBar>().value; }
    /// <summary>
    /// The null check comes first so an absent object reads as not shown instead of throwing.
    /// </summary>
    static bool Shown(string name) { return Find(name) != null && Find(name).activeInHierarchy; }
    static void Send(string name, string message, object value = null) { Find(name).SendMessage(message, value); }
    /// <summary>
    /// Items are numbered in list order: with the default list, Click(3) selects the third title,
    /// Spitfire.
    /// </summary>
    static void Click(int item) { Send("ListItem(Clone)#" + item, "OnClick"); }
    static void Frames(int count, float deltaTime) { for (int i = 0; i < count; i++) MonoBehaviour.RunFrame(deltaTime); }
    /// <summary>
    /// Polls up to 200 times, sleeping 25 ms and running one 0.025 s frame each time, so it waits
    /// about five seconds at most. It does not fail on a timeout; the assertion after it does.
    /// </summary>
    static void Until(Func<bool> done) { for (int i = 0; i < 200 && !done(); i++) { Thread.Sleep(25); Frames(1, 0.025f); } }
    /// <summary>
    /// Joins the titleLabel texts under listAnchor in hierarchy order, giving the visible list
    /// order as one space-separated string.
    /// </summary>
    static string Titles() { return string.Join(" ", Find("listAnchor").transform.GetComponentsInChildren<UILabel>().Where(x => x.name == "titleLabel").Select(x => x.text)); }

    [Fact]
    public void ListShowsAirplanesInOrderWithTheirMarks() {
        Assert.Equal("Cub Mustang Spitfire Tiger Corsair Seaplane Jet Bomber", Titles());
        Assert.True(Shown("ownedGroup#2") && Shown("recommended#3") && Shown("powerupThumbnail#4") && Shown("lotteryIcon#5"));
        Assert.False(Shown("ownedGroup#3") || Shown("offer#2") || Shown("requiredLabel"));
        Assert.Equal("25%", Text("offerLabel#4"));
    }

    [Fact]
    public void ListPutsRequiredAirplanesByIapGroupThenTheSelectedOneAndHidesWaterWhileObjectivesAreSaved() {
        // Mission 1 lists only its required airplanes and shows requiredLabel.
        Build(1);
        Assert.Equal("Spitfire Tiger Mustang", Titles());
        Assert.True(Shown("requiredLabel"));
        PlayerPrefs.SetInt("ABTestGroupiapPlanesGoFirst", 2);
        Build(1);
        Assert.Equal("Tiger Mustang Spitfire", Titles());
        // A saved selection moves Jet to the front, and saved objectives leave Seaplane out of the
        // list.
        PlayerPrefs.SetString("SelectedAirplane", "jet");
        PlayerPrefs.SetString("SavedObjectives", "x");
        Build(0);
        Assert.Equal("Jet Mustang Cub Spitfire Tiger Corsair Bomber", Titles());
    }

    [Fact]
    public void SelectingAnAirplaneHighlightsItAndShowsItsModelStatsAndActionButton() {
        Assert.True(Shown("equipButton"));
        Click(3);
        Assert.Equal(new Color(0.4f, 0.7f, 1), Find("bgSprite#4").GetComponent<UISprite>().color);
        Assert.Equal(Color.white, Find("bgSprite#2").GetComponent<UISprite>().color);
        Assert.True(Shown("SpitfireModel(Clone)") && !Shown("CubModel(Clone)"));
        Assert.Equal(0.8f, Bar("maxSpeedBar"));
        Assert.Equal(16, Find("hangarCamera").GetComponent<HangarCamera>().DistanceMax);
        Assert.Equal("1 800", Text("seatsLabel") + " " + Text("priceLabel"));
        Click(2);
        Assert.Equal("$1.99", Text("priceLabel"));
        Click(4);
        Assert.True(Shown("lotteryPrizeButton") && !Shown("buyButton"));
        Click(7);
        Assert.Equal("Specific missions only", Text("specificMissionsButton"));
        Click(6);
        Assert.Equal("Unlocks on Coast", Text("specificMissionsButton"));
        Build(4);
        Click(6);
        Assert.True(Shown("buyButton") && !Shown("specificMissionsButton"));
    }

    [Fact]
    public void MissingAirplaneIsDownloadedWithProgressThenShown() {
        Click(8);
        // With Release unset, the listener pauses after 1024 of 2048 bytes, so the bar is at
        // exactly half.
        Until(() => Text("progressLabel") == "1.00 / 2.0 KB");
        Assert.Equal(0.5f, Bar("progressBar"));
        Assert.False(Shown("infoWindow") || Shown("buyButton"));
        Release.Set();
        Until(() => Shown("BomberModel(Clone)"));
        Assert.True(Shown("infoWindow") && Shown("buyButton") && !Shown("root"));
    }

    [Fact]
    public void DownloadErrorsShowTheirLabels() {
        // "missing/" sends the request to a path the listener answers with 404, while port 18766
        // has nothing listening. The two cases expect the download-error label and the
        // no-connection label respectively.
        foreach (var url in new[] { Url + "missing/", "http://127.0.0.1:18766/" }) {
            Environment.SetEnvironmentVariable("BUNDLES_URL", url);
            Build(0);
            Click(8);
            Until(() => Shown("errorRoot"));
            Assert.True(Shown("errorDownloadLabel") == url.StartsWith(Url) && Shown("errorNoConnectionLabel") != url.StartsWith(Url));
        }
    }

    [Fact]
    public void BuyingWithCoinsGivesTheAirplaneOnceAndIapIsRefused() {
        var output = new StringWriter();
        // Console output is captured because AnalyticsService.LogEvent prints each event, and the
        // CurrencyVariation line is checked below.
        Console.SetOut(output);
        Click(3);
        Send("buyButton", "OnClick");
        // Sending BuyAirplane again must not charge twice, leaving 200 coins after the 800 price.
        Send("Hangar", "BuyAirplane");
        Assert.Equal(200, App.User.Coins);
        Assert.True(Find("buyParticle").GetComponent<ParticleSystem>().isPlaying && Shown("ownedGroup#4") && Shown("equipButton") && !Shown("CoinsPopUp"));
        Assert.Contains("CurrencyVariation: Airplane Spitfire -800", output.ToString());
        Click(2);
        // Mustang costs $1.99; Pays is false, so the purchase is refused and the airplane stays
        // unowned.
        Send("buyButton", "OnClick");
        Assert.True(Shown("buyButton") && !Shown("ownedGroup#3"));
    }

    [Fact]
    public void TooFewCoinsOffersCoinsThenTheEarnCoinsTipTwiceAtMost() {
        Click(5);
        // The earn-coins tip appears after the first two cancellations only, not the third.
        for (int i = 0; i < 3; i++) {
            Send("buyButton", "OnClick");
            Assert.True(Shown("CoinsPopUp"));
            Send("CoinsPopUp", "CancelPressed");
            Frames(4, 0.1f);
            Assert.Equal(i < 2, Shown("InfoPopup"));
            Send("InfoPopup", "ButtonPressed");
        }
        Assert.Equal("Finish missions to earn more coins.", Text("message"));
    }

    [Fact]
    public void EquipAndPlayStopsMusicSavesTheAirplaneAndLoadsTheMission() {
        // Marking corsair owned before rebuilding makes the equip path available for it.
        PlayerPrefs.SetInt("Itemcorsair", 1);
        Build(0);
        var music = Find("music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Click(5);
        Send("Hangar", "EquipAirplane");
        Assert.False(music.isPlaying);
        Assert.Equal("Flight corsair 0", Application.loadedLevelName + " " + PlayerPrefs.GetString("SelectedAirplane") + " " + App.User.Regions.SelectedLevel.Number);
    }

    [Fact]
    public void BackIsIgnoredUnderAPopupClosesTheStoreThenGoesToModeSelectWithTheRegionIfShown() {
        // Back is pressed while the lottery popup is open and must do nothing.
        Send("ListItem(Clone)#4", "LotteryIconPressed");
        Send("TopBar", "BackPressed");
        Send("InfoPopup", "CancelPressed");
        Send("TopBar", "MoreCoinsPressed");
        Send("TopBar", "BackPressed");
        Assert.True(!Shown("Store") && Shown("Hangar"));
        Send("TopBar", "BackPressed");
        Assert.Equal("ModeSelect Coast", Application.loadedLevelName + " " + App.User.Regions.Selected.Title);
        // From mission 10, going back clears the selected region instead of keeping one.
        Build(10);
        Send("TopBar", "BackPressed");
        Assert.Null(App.User.Regions.Selected);
    }

    [Fact]
    public void MoreCoinsOpensTheStoreOnItsCoinsWhosePlanePackRefreshesTheList() {
        Send("TopBar", "MoreCoinsPressed");
        Assert.True(Shown("Store") && Shown("coinPacks"));
        // With billing now paying, the plane pack purchase succeeds and the rebuilt list marks
        // items 3 and 5 as owned.
        BillingService.Pays = true;
        Send("planePackButton", "OnClick");
        Assert.True(Shown("ownedGroup#3") && Shown("ownedGroup#5"));
    }

    [Fact]
    public void ListAutoScrollsUntilPressedAndIsSwitchedOffForGoodPastTheFirstMission() {
        Frames(3, 1);
        var scrolled = Bar("horizontalScrollBar");
        // Pressing an item stops auto-scroll, so the bar stays where three seconds left it.
        Send("ListItem(Clone)#2", "OnPress", true);
        Frames(3, 1);
        Assert.True(scrolled > 0 && scrolled == Bar("horizontalScrollBar"));
        Build(0);
        Frames(3, 1);
        Assert.True(Bar("horizontalScrollBar") > 0);
        // Pressing an item past the first mission turns auto-scroll off for later builds too, so
        // the bar stays at 0.
        Build(2);
        Send("ListItem(Clone)", "OnPress", true);
        Build(2);
        Frames(3, 1);
        Assert.Equal(0, Bar("horizontalScrollBar"));
    }

    [Fact]
    public void PowerupAndLotteryIconsExplainThemselves() {
        Send("ListItem(Clone)#3", "PowerupThumbnailPressed");
        Assert.Equal("Power-up", Text("title"));
        Send("ListItem(Clone)#4", "LotteryIconPressed");
        Assert.Equal("Lottery prize", Text("title"));
    }

    [Fact]
    public void MissionFailOfferSellsTheFirstIapAirplaneNotOwned() {
        Build(1);
        Send("AirplaneOffer", "ShowOffer");
        Assert.Equal("Try again with the Mustang!", Text("title#2"));
        Send("AirplaneOffer", "Buy");
        Assert.True(Shown("AirplaneOffer"));
        BillingService.Pays = true;
        Send("AirplaneOffer", "Buy");
        Assert.False(Shown("AirplaneOffer"));
        Assert.Equal("1", PlayerPrefs.GetString("Itemmustang"));
    }

    [Fact]
    public void AltitudeShowsFeetAndBar() {
        Send("Altitude", "SetInfo", "1000");
        // 1000 becomes 3280 feet, zero-padded to five digits.
        Assert.Equal("03280ft", Text("altitudeLabel"));
        Assert.Equal(0.2f, Bar("altitudeBar"));
    }

    [Fact]
    public void AnimatedNumberCountsToItsValue() {
        Send("CoinsCounter", "SetValue", "100");
        // The count is halfway after 0.5 s and capped at the target once the total passes 1 s.
        Frames(1, 0.5f);
        Assert.Equal("50 coins", Text("CoinsCounter"));
        Frames(1, 0.6f);
        Assert.Equal("100 coins", Text("CoinsCounter"));
    }

    [Fact]
    public void AutoFillFollowsItsCurveAndRestartsWhenEnabled() {
        Frames(1, 1);
        Assert.Equal(0.5f, Find("Fill").GetComponent<UISprite>().fillAmount);
        // Re-enabling the object restarts the fill from 0.
        Find("Fill").SetActive(false);
        Find("Fill").SetActive(true);
        Assert.Equal(0f, Find("Fill").GetComponent<UISprite>().fillAmount);
    }
}
