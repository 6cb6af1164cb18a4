/*
 * Drives the game through the host's text commands, one test per job, and checks the scene's
 * objects, the saved PlayerPrefs and the printed output. Each test starts from the fresh install
 * that GameTest builds, so no state carries over from another test. At level one a tap fires ball
 * 0 about 1.5 s later and another ball about every 1.5 s after that, so a wait of 3.1, 4.6 or 6.1
 * s puts two, three or four balls in play. Basket then scores those balls, and ball indices always
 * refer to scene.balls.
 */
using System;
using System.Linq;
using CompleteProject;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// One test for each of the game's jobs, played through the host's commands.
/// </summary>
public class JobTests : GameTest {

	[Fact]
	public void ATouchOffTheButtonsStartsARunThatFiresBalls() {
		// A tap flagged as landing on the UI must not start a run, so three seconds later no ball
		// is active.
		Play("tap 400 300 ui", "wait 3");
		Assert.DoesNotContain(scene.balls, b => b.gameObject.activeSelf);

		// 1.55 s after a real tap, ball 0 has been thrown, and its sideways force points away from
		// its own side: a ball at positive x is pushed toward negative x.
		Play("tap 400 300", "wait 1.55");
		Rigidbody body = scene.ballManager.myBall[0];
		float side = -Math.Sign(scene.balls[0].transform.position.x);
		Assert.False(body.isKinematic);
		Assert.Equal(side, Math.Sign(body.addedForce.x));
		Assert.Equal(scene.ballManager.torkMe * side, body.addedTorque);
		// The second ball comes about 1.5 s after the first, at 3.05 s in all.
		Play("wait 1.5");
		Assert.True(scene.balls[1].gameObject.activeSelf);
	}

	[Fact]
	public void TouchesMoveTheBasketButNotJustAfterAGameOver() {
		// In these expectations the basket follows the touch at 0.02 units per pixel, with screen
		// point (400, 300) at (0, 4): the drag to (500, 350) gives (2, 5), and the moved finger at
		// (300, 320) gives (-2, 4.4).
		Play("tap 400 300");
		Assert.Equal(new Vector3(0, 4, 0), scene.basket.transform.position);
		Play("fingers 300 300 began 500 300 began", "fingers 300 320 moved");
		Assert.Equal(new Vector3(-2, 4.4f, 0), scene.basket.transform.position);
		Play("drag 400 300 500 350");
		Assert.Equal(new Vector3(2, 5, 0), scene.basket.transform.position);

		// After the run ends, the tap at (100, 100) still leaves the basket at (2, 5) 0.45 s
		// later, and by 0.55 s it stands at (0, 2), which is not the tap's point.
		Play("wait 1.6", "ball 0 hits ground", "tap 100 100", "wait 0.45");
		Assert.Equal(new Vector3(2, 5, 0), scene.basket.transform.position);
		Play("wait 0.1");
		Assert.Equal(new Vector3(0, 2, 0), scene.basket.transform.position);
	}

	[Fact]
	public void PerfectsBuildAStreakThatSetsTheBasketOnFire() {
		// Perfect points climb by one per streak step: 2 + 3 = 5 after two perfects, and the third
		// adds 4 for 9, vibrates and sets the fire.
		Play("tap 400 300", "wait 4.6");
		Basket(0, true);
		Basket(1, true);
		Assert.Equal("5", scene.scoreManager.textScore.text);
		Assert.Equal("PERFECT x2", scene.scoreManager.perfectUI.text);
		Assert.Equal("+3", scene.scoreManager.valuePerfect.text);
		Assert.Contains("the device vibrates", Basket(2, true));
		Assert.Equal("9", scene.scoreManager.textScore.text);
		Assert.True(BallScript.isFire);
		Assert.True(scene.moveBasket.particlesShiny.isPlaying);

		Play("wait 1.5");
		// The random draw may have made ball 3 a star ball, so it is forced to plain before it
		// scores.
		scene.balls[3].stars = false;
		// A plain basket adds one point for 10 and puts the fire out.
		Basket(3, false);
		Assert.Equal("10", scene.scoreManager.textScore.text);
		Assert.False(BallScript.isFire);
		Assert.False(scene.moveBasket.particlesShiny.isPlaying);
	}

	[Fact]
	public void StarBallsPayStarsAndNoScore() {
		Play("tap 400 300", "wait 3.1");
		// With two star balls, a perfect and a plain basket pay 3 stars between them. Both star
		// labels and the device_left pref show that total, and the score label stays empty.
		scene.balls[0].stars = scene.balls[1].stars = true;
		Basket(0, true);
		Basket(1, false);
		Assert.Equal("3", scene.stars.starsMoneyGame.text);
		Assert.Equal("3", scene.stars.starsMoneyCustom.text);
		Assert.Equal(3, PlayerPrefs.GetInt("device_left", 0));
		Assert.Equal("", scene.scoreManager.textScore.text);
	}

	[Fact]
	public void TenBallsBringLevelTwoAndItsBonus() {
		// By 15.05 s ten throws have passed, level 2 shows its +20 bonus, and ball 1 is held
		// kinematic until the level banner is over.
		Play("tap 400 300", "wait 15.05");
		Assert.Equal("LEVEL 2", scene.ballManager.bigLevel.text);
		Assert.Equal("+20", scene.ballManager.bonusValue.text);
		Assert.True(scene.ballManager.myBall[1].isKinematic);
		Play("wait 0.1");
		// The bonus reaches the score 0.1 s later, and the rate becomes 1.5 - 0.15 = 1.35.
		Assert.Equal("20", scene.scoreManager.textScore.text);
		Assert.Equal(1.35f, scene.ballManager.ballRate, 3);
		Play("wait 1.4");
		Assert.False(scene.ballManager.myBall[1].isKinematic);
	}

	[Fact]
	public void AnUnscoredBallOnTheGroundEndsTheRunOnce() {
		Play("tap 400 300", "wait 3.1");
		Basket(0, true);
		// Ball 0 scored before it landed, so its fall ends nothing. Ball 1 never scored, so its
		// fall opens the end panel with the score of 2 from one perfect as the new best.
		Play("ball 0 hits ground", "ball 1 hits ground");
		Assert.Equal("popEnd", scene.scoreManager.panelEnd.state);
		Assert.Equal("2", scene.scoreManager.scoreEnd.text);
		Assert.Equal("BEST SCORE: 2", scene.scoreManager.bestScore.text);
		Assert.Equal(2, PlayerPrefs.GetInt("bestScore", 0));
		Assert.True(scene.scoreManager.bestGO.activeSelf);
		Assert.True(scene.scoreManager.goContinue[0].activeSelf);
		Assert.False(scene.scoreManager.goRetry.activeSelf);
		Assert.DoesNotContain(scene.balls, b => b.gameObject.activeSelf);

		// A second CallEnd leaves countLaunch at 1, so the end of the same run is counted once.
		scene.scoreManager.CallEnd();
		Assert.Equal(1, PlayerPrefs.GetInt("countLaunch", 0));
		// The continue button lasts about 4.8 s, then gives way to retry, the no-ads button and
		// the fireworks.
		Play("wait 4.7");
		Assert.True(scene.scoreManager.goContinue[0].activeSelf);
		Play("wait 0.2");
		Assert.False(scene.scoreManager.goContinue[0].activeSelf);
		Assert.True(scene.scoreManager.goRetry.activeSelf);
		Assert.True(scene.scoreManager.noAds.activeSelf);
		Assert.True(scene.scoreManager.allFireWorks[4].activeSelf);
	}

	[Fact]
	public void ARewardedAdContinuesTheRunOnceAtItsLevelAndScore() {
		// Ball 0 falls at 15.2 s, after level 2 has begun, and the rewarded ad resumes at that
		// level with the 20 bonus points and a rate of 1.25.
		Play("tap 400 300", "wait 15.2", "ball 0 hits ground");
		Assert.Contains("rewarded ad played", Play("press ScoreManagerScript.AskRewarded"));
		Assert.Equal("level 2", scene.ballManager.smallLevel.text);
		Assert.Equal("20", scene.scoreManager.textScore.text);
		Assert.Equal(1.25f, scene.ballManager.ballRate, 3);

		Play("wait 1.5");
		// The next ball to fall ends the run again, and this time only retry is offered, so the
		// continue is granted once per run.
		int ball = Array.FindIndex(scene.balls, b => b.gameObject.activeSelf);
		Play("ball " + ball + " hits ground");
		Assert.False(scene.scoreManager.goContinue[0].activeSelf);
		Assert.True(scene.scoreManager.goRetry.activeSelf);
	}

	[Fact]
	public void RetriesShowInterstitialsAndOnceTheRatingPrompt() {
		Play("tap 400 300", "wait 3.1");
		Basket(0, true);
		Play("ball 1 hits ground");
		// The first two retries show no interstitial and the third does. After that the check in
		// the loop expects one on every retry whose count is a multiple of three.
		Assert.DoesNotContain("interstitial", Play("press ScoreManagerScript.Reset", "press ScoreManagerScript.Reset"));
		Assert.Equal("0", scene.scoreManager.textScore.text);
		Assert.Contains("interstitial", Play("press ScoreManagerScript.Reset"));

		for (int retry = 4; retry <= 15; retry++) {
			Assert.Equal(retry % 3 == 0, Play("press ScoreManagerScript.Reset").Contains("interstitial"));
			Assert.False(scene.adsManager.askRate.activeSelf);
		}
		// The sixteenth retry hides the banner and raises the rating prompt, and Rate opens the
		// store page.
		Assert.Contains("banner hidden", Play("press ScoreManagerScript.Reset"));
		Assert.True(scene.adsManager.askRate.activeSelf);
		Assert.Contains("opens market://details?id=", Play("press AdsManagerScript.Rate"));
		Play("press AdsManagerScript.HideRate");
		Assert.False(scene.adsManager.askRate.activeSelf);
		Assert.True(AdinCube.Banner.shown);

		// After 31 s the seventeenth retry shows an interstitial although 17 is not a multiple of
		// three. The eighteenth does not bring the rating prompt back.
		Assert.Contains("interstitial", Play("wait 31", "press ScoreManagerScript.Reset"));
		Play("press ScoreManagerScript.Reset");
		Assert.False(scene.adsManager.askRate.activeSelf);
	}

	[Fact]
	public void TheGiftCountsDownThenStartsAStarsGame() {
		// The first gift is due 90 s after install, so the timer reads 00:01:30 and the button
		// stays disabled until then.
		Assert.StartsWith("00:01:", scene.starsGame.timerGift.text);
		Assert.False(scene.starsGame.buttonGift.enabled);
		Play("wait 90.5");
		Assert.True(scene.starsGame.imageGiftYellow.enabled);
		Assert.True(scene.starsGame.buttonGift.enabled);

		// Starting the stars game resets the gift timer to twenty minutes, so about 1.2 s later
		// and after the run it reads 00:19:xx. The run's balls are star balls thrown every 1.1 s,
		// with no level or score labels.
		Play("press MoveBasketScript.StartGameStars", "press StarsGameScript.ResetTimer", "wait 1.2");
		Assert.True(scene.starsGame.imageGiftGrey.enabled);
		Assert.True(scene.balls[0].stars);
		Assert.Equal(1.1f, scene.ballManager.ballRate);
		Assert.Equal("", scene.ballManager.bigLevel.text);
		Assert.Equal("", scene.scoreManager.textScore.text);

		Play("ball 0 hits ground");
		Assert.False(scene.scoreManager.goContinue[0].activeSelf);
		Assert.True(scene.scoreManager.goRetry.activeSelf);
		Assert.StartsWith("00:19:", scene.starsGame.timerGift.text);
	}

	[Fact]
	public void AGameOverUnlocksTheSkinsTheRunEarns() {
		// Balls 0 to 3 are in play by 6.1 s. Three perfects and one plain basket give 2 + 3 + 4 +
		// 1 = 10 with a best streak of 3.
		Play("tap 400 300", "wait 6.1");
		scene.balls[3].stars = false;
		Basket(0, true);
		Basket(1, true);
		Basket(2, true);
		Basket(3, false);
		// Ball 4 never scored, so its fall ends the run, which earns skin 20 but not the one for
		// mission 9.
		Play("wait 1.5", "ball 4 hits ground");
		Assert.True(scene.scoreManager.popUpSkin.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("missions_8", 0));
		Assert.False(scene.missions.missionsFinish[9]);
		Assert.True(scene.scoreManager.allBalls[20].enabled);
		Assert.Equal("3 / 35", scene.missions.textSlider[0].text);
		Assert.Equal("MAX. PERFECT : 3", scene.scoreManager.maxPerfectEnd.text);

		// Equipping the earned skin stores it as lastPick and shows it on ball 5, the next ball in
		// the pool.
		Play("press ScoreManagerScript.EquipSkin");
		Assert.False(scene.scoreManager.popUpSkin.activeSelf);
		Assert.Equal(20, PlayerPrefs.GetInt("lastPick", 0));
		Assert.True(scene.balls[5].ballSkins.AllSkins[20].activeSelf);
		Play("press PanelSkinsScript.ShowAll", "press PanelSkinsScript.SelectSkins 21");
		Assert.Equal("3 / 5", scene.panelSkins.valueProgress.text);
	}

	[Fact]
	public void TheSkinsPanelSellsSkinsAndShowsMissionGoals() {
		Play("press PanelSkinsScript.ShowAll", "press PanelSkinsScript.SelectSkins 3");
		Assert.True(scene.panelSkins.allGO.activeSelf);
		// A skin that is still locked is drawn darkened at 0.3 grey.
		Assert.Equal(new Color(0.3f, 0.3f, 0.3f, 1), scene.panelSkins.allSkinImage[3].color);
		Assert.False(scene.missions.missionsFinish[3]);

		for (int ad = 0; ad < 4; ad++) {
			// Each rewarded stars ad pays 25, so four of them give the 100 stars that skin 3
			// costs, and it leaves 0 stars.
			Play("press AdsManagerScript.PlayRewarded stars");
		}
		// After a relaunch, skin 3 is still owned and equipped, and the default skin 0 is hidden.
		Play("press PanelSkinsScript.SelectSkins 3", "relaunch");
		Assert.Equal(0, scene.stars.MyStars);
		Assert.True(scene.missions.missionsFinish[3]);
		Assert.True(scene.balls[0].ballSkins.AllSkins[3].activeSelf);
		Assert.False(scene.balls[0].ballSkins.AllSkins[0].activeSelf);

		// Skins earned by missions open a goal pop-up instead of a purchase. A score goal shows a
		// slider, and a calendar day shows only its day.
		Play("press PanelSkinsScript.SelectSkins 12");
		Assert.True(scene.panelSkins.panelMissions.activeSelf);
		Assert.Equal("Score 75", scene.panelSkins.explain.text);
		Assert.Equal("0 / 75", scene.panelSkins.valueProgress.text);
		Play("press PanelSkinsScript.SelectSkins 30");
		Assert.Equal("Day 3", scene.panelSkins.valueProgress.text);
		Assert.False(scene.panelSkins.sliderPop.gameObject.activeSelf);
		Play("press PanelSkinsScript.HidePopMissions", "press PanelSkinsScript.Hide");
		Assert.False(scene.panelSkins.panelMissions.activeSelf);
		Assert.False(scene.panelSkins.allGO.activeSelf);
	}

	[Fact]
	public void TheCalendarGivesDayOneNinetySecondsAfterInstall() {
		// 89 s after install a resume raises no calendar. At 91 s day one shows with its yellow
		// background and unlocks skin 28.
		Play("wait 89", "resume");
		Assert.False(scene.calendar.calendarGO.activeSelf);
		Play("wait 2", "pause", "resume");
		Assert.True(scene.calendar.calendarGO.activeSelf);
		Assert.True(scene.calendar.yellowBackground[0].activeSelf);
		Assert.True(scene.missions.missionsFinish[28]);
		Play("press CalendarScript.CloseCalendar", "resume");
		Assert.False(scene.calendar.calendarGO.activeSelf);
	}

	[Fact]
	public void LabelsFollowTheSystemLanguage() {
		// The game reads its language from the LC_ALL variable at launch, so each check needs a
		// relaunch. Both a bare zh and zh_TW give the Chinese label, and C gives English.
		Environment.SetEnvironmentVariable("LC_ALL", "fr_FR.UTF-8");
		Play("relaunch");
		Assert.Equal("MEILLEUR SCORE : 0", scene.scoreManager.bestScoreMenu.text);
		Assert.Equal("NOUVEAU RECORD", scene.scoreManager.newRecordText.text);
		Environment.SetEnvironmentVariable("LC_ALL", "zh_TW.UTF-8");
		Play("relaunch");
		Assert.Equal("最高分 : 0", scene.scoreManager.bestScoreMenu.text);
		Environment.SetEnvironmentVariable("LC_ALL", "zh");
		Play("relaunch");
		Assert.Equal("最高分 : 0", scene.scoreManager.bestScoreMenu.text);
		Environment.SetEnvironmentVariable("LC_ALL", "C");
		Play("relaunch");
		Assert.Equal("BEST SCORE : 0", scene.scoreManager.bestScoreMenu.text);
	}

	[Fact]
	public void ABannerShowsAndARewardedAdPaysStars() {
		// The banner shows from install, and one rewarded stars ad pays 25 stars.
		Assert.True(AdinCube.Banner.shown);
		Play("press AdsManagerScript.PlayRewarded stars");
		Assert.Equal("25", scene.stars.starsMoneyGame.text);
	}

	[Fact]
	public void TheNoAdsPurchaseIsRefusedUnpaidAndStopsAdsPaid() {
		// Because GameTest leaves the store unpaid, the first purchase is declined and changes
		// neither the noads pref nor canShowAds.
		Assert.Contains("PurchaseFailureReason: PaymentDeclined", Play("press Purchaser.BuyConsumable no_ads"));
		Assert.Equal(0, PlayerPrefs.GetInt("noads", 0));
		Assert.True(ScoreManagerScript.canShowAds);

		UnityPurchasing.paid = true;
		// Once paid, noads is saved, and after a relaunch the banner stays hidden and three
		// retries show no interstitial.
		Play("press Purchaser.BuyConsumable no_ads", "relaunch");
		Assert.Equal(1, PlayerPrefs.GetInt("noads", 0));
		Assert.False(AdinCube.Banner.shown);
		Assert.DoesNotContain("interstitial", Play("press ScoreManagerScript.Reset", "press ScoreManagerScript.Reset", "press ScoreManagerScript.Reset"));
		Assert.Contains("Not supported on this platform", Play("press Purchaser.RestorePurchases"));
	}

	[Fact]
	public void FacebookStartsAndItsOverlayStopsGameTime() {
		// Facebook is set up and has sent its activation by the time the scene is built.
		Assert.True(FB.IsInitialized);
		Assert.Contains("app activation sent", output.ToString());
		Play("tap 400 300");
		// While the overlay hides the game, time stands still: after three seconds no ball has
		// been thrown, and once the game is shown again, 1.6 s is enough.
		FB.onHideUnity(false);
		Play("wait 3");
		Assert.False(scene.balls[0].gameObject.activeSelf);
		FB.onHideUnity(true);
		Play("wait 1.6");
		Assert.True(scene.balls[0].gameObject.activeSelf);
	}

	[Fact]
	public void PooledBallsAreResetForEachThrow() {
		// A thrown ball moves to layer 10 when it enters the layer trigger. The hider then returns
		// it to the pool.
		Play("tap 400 300", "wait 1.6", "ball 0 enters layer");
		Assert.Equal(10, scene.balls[0].gameObject.layer);
		Basket(0, true);
		Assert.Equal(RigidbodyConstraints.None, scene.ballManager.myBall[0].constraints);
		Play("ball 0 hits hider");
		Assert.False(scene.balls[0].gameObject.activeSelf);

		// When the same pooled ball is thrown again, it is back on layer 9, locked on z, and able
		// to score again.
		WaitFor(() => scene.balls[0].gameObject.activeSelf, 13);
		Assert.Equal(9, scene.balls[0].gameObject.layer);
		Assert.Equal(RigidbodyConstraints.FreezePositionZ, scene.ballManager.myBall[0].constraints);
		Assert.False(scene.balls[0].pointOnce);

		// A star ball shows its stars object in place of skin 0, and the hider puts skin 0 back.
		WaitFor(() => scene.balls.Any(b => b.stars && b.gameObject.activeSelf), 20);
		BallScript star = scene.balls.First(b => b.stars && b.gameObject.activeSelf);
		Assert.True(star.ballSkins.stars.activeSelf);
		Assert.False(star.ballSkins.AllSkins[0].activeSelf);
		Play("ball " + Array.IndexOf(scene.balls, star) + " hits hider");
		Assert.True(star.ballSkins.AllSkins[0].activeSelf);
	}

	[Fact]
	public void BallsAndTheBackgroundTakeColours() {
		scene.balls[0].ChangeColor(new Color(1, 0, 0, 1));
		Assert.Equal(new Color(1, 0, 0, 1), scene.balls[0].smallBall.color);
		Play("press BallManagerScript.RandomColor");
		// RandomColor takes one of ten textures, and the background takes colorLevel at twice that
		// texture's index.
		int texture = Array.IndexOf(scene.ballManager.allTextures, scene.ballManager.ballonMaterial.mainTexture);
		Assert.InRange(texture, 0, 9);
		Assert.Equal(scene.ballManager.colorLevel[2 * texture], scene.ballManager.mainCamera.backgroundColor);
	}

	[Fact]
	public void ASaleIsReportedToTheAffiliate() {
		// The affiliate report carries the currency, the device model with spaces removed, and the
		// amount.
		Assert.Contains("adv_sub=EUR&adv_sub2=" + SystemInfo.deviceModel.Replace(" ", "") + "&amount=1.99", Play("press Purchaser.Send 1.99 EUR"));
	}
}
