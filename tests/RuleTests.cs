/*
 * Calls ScoreManagerScript, StarsGameScript and the saved PlayerPrefs directly to check the rules
 * the jobs build on. Most tests skip the host commands: Score, AddBonusLevel, CallEnd and Reset
 * stand in for baskets, bonuses, game overs and retries. The gift and calendar checks read the
 * stored binary DateTime values against UnbiasedTime.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: scoring, levels, the end of a run, the gift, missions and the calendar.
/// </summary>
public class RuleTests : GameTest {

	[Fact]
	public void PerfectPointsClimbToTenAndAPlainBasketEndsTheStreak() {
		// Perfect points rise by one from 2 and stop at 10, so eleven perfects make 74, and a
		// plain basket then brings the total to 75.
		int[] points = { 2, 3, 4, 5, 6, 7, 8, 9, 10, 10, 10 };
		int score = 0;
		foreach (int point in points) {
			scene.scoreManager.Score(true, false);
			score += point;
			Assert.Equal("" + score, scene.scoreManager.textScore.text);
		}
		Assert.Equal("+10", scene.scoreManager.valuePerfect.text);
		Assert.True(ScoreManagerScript.bigPerfect);

		scene.scoreManager.Score(false, false);
		Assert.Equal("" + (score + 1), scene.scoreManager.textScore.text);
		Assert.False(ScoreManagerScript.bigPerfect);
		Assert.False(BallScript.isFire);
	}

	[Fact]
	public void TwoStarPerfectsInARowSetTheFireAndAPlainStarPutsItOut() {
		// One star perfect does not set the fire, two in a row do, and a plain star basket puts it
		// out. The stars come to 5, and the score label stays empty.
		scene.scoreManager.Score(true, true);
		Assert.False(BallScript.isFire);
		scene.scoreManager.Score(true, true);
		Assert.True(BallScript.isFire);
		scene.scoreManager.Score(false, true);
		Assert.False(BallScript.isFire);
		Assert.Equal(5, scene.stars.MyStars);
		Assert.Equal("", scene.scoreManager.textScore.text);
	}

	[Fact]
	public void OnlyAnArmedBallScoresAndOnlyOnce() {
		// Entering detector 2 first scores nothing, and neither does a pass that goes through
		// detector 3 between 1 and 2.
		Play("tap 400 300", "wait 1.6", "ball 0 enters detector2");
		Play("ball 0 enters detector1", "ball 0 enters detector3", "ball 0 enters detector2");
		Assert.Equal("", scene.scoreManager.textScore.text);
		Basket(0, true);
		// The same ball scoring twice is counted once, and once it has scored, its falls end
		// nothing.
		Basket(0, true);
		Assert.Equal("2", scene.scoreManager.textScore.text);
		Play("ball 0 hits ground", "ball 0 enters defeat");
		Assert.NotEqual("popEnd", scene.scoreManager.panelEnd.state);
	}

	[Fact]
	public void LevelsSpeedBallsUpToAFloorRaiseGravityAndBringSmallAndTopBalls() {
		Play("tap 400 300");
		float[] gravity = { 0, 0, 0, 0, 0, -17, -19, -21, -23, -23 };
		bool smallBeforeTwo = false, warningBeforeThree = false, small = false, warning = false;
		for (int level = 2; level <= 9; level++) {
			string label = "LEVEL " + level;
			WaitFor(() => {
				bool smallNow = scene.balls.Any(b => b.gameObject.activeSelf && b.transform.localScale.x < 1);
				smallBeforeTwo |= smallNow && level <= 2;
				warningBeforeThree |= scene.ballManager.canvasWarning.activeSelf && level <= 3;
				small |= smallNow;
				warning |= scene.ballManager.canvasWarning.activeSelf;
				return scene.ballManager.bigLevel.text == label;
			}, 40);
			// The rate drops 0.15 per level down to 0.55: level 2 gives 1.35, and levels 8 and 9
			// would give 0.45 and 0.3 but stay at 0.55.
			Assert.Equal(Math.Max(0.55f, 1.5f - 0.15f * (level - 1)), scene.ballManager.ballRate, 3);
			if (level >= 5) {
				// Gravity is read from level 5 on, where the table holds -17, -19, -21 and then
				// -23 twice. Its entries below level 5 are not read.
				Assert.Equal(gravity[level], Physics.gravity.y);
			}
		}
		// Small balls never appear before level 2, and the warning never appears before level 3,
		// but both appear later.
		Assert.False(smallBeforeTwo);
		Assert.False(warningBeforeThree);
		Assert.True(small);
		Assert.True(warning);
	}

	[Fact]
	public void ALowerScoreKeepsTheBestAndRaisesNoBadge() {
		// A later run of 20 keeps the best at 30 and shows no new-best badge, while countLaunch
		// still counts both ends.
		scene.scoreManager.AddBonusLevel(30);
		scene.scoreManager.CallEnd();
		scene.scoreManager.Reset();
		scene.scoreManager.AddBonusLevel(20);
		scene.scoreManager.CallEnd();
		Assert.Equal(30, PlayerPrefs.GetInt("bestScore", 0));
		Assert.False(scene.scoreManager.bestGO.activeSelf);
		Assert.Equal(2, PlayerPrefs.GetInt("countLaunch", 0));
	}

	[Fact]
	public void DecliningTheContinueLeavesOnlyRetry() {
		scene.scoreManager.CallEnd();
		Play("press ScoreManagerScript.RewardPlayer false", "wait 1");
		Assert.False(scene.scoreManager.goContinue[0].activeSelf);
		Assert.True(scene.scoreManager.goRetry.activeSelf);
		Assert.Equal(1, scene.scoreManager.circleBlue.fillAmount);
	}

	[Fact]
	public void TheGiftWaitsNinetySecondsThenTwentyMinutesThenSixHours() {
		// The precision argument rounds both values: the first gift is due in 90 s, the next in
		// 20.0 minutes and the one after in 6.00 hours.
		Assert.Equal(90, Due().TotalSeconds, 0);
		scene.starsGame.ResetTimer();
		Assert.Equal(20, Due().TotalMinutes, 1);
		scene.starsGame.ResetTimer();
		Assert.Equal(6, Due().TotalHours, 2);
	}

	TimeSpan Due() {
		return DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("timeReward", "0"))) - UnbiasedTime.Instance.Now();
	}

	[Fact]
	public void MissionsUnlockEachSkinOnceAndSeveralAtATime() {
		scene.scoreManager.AddBonusLevel(30);
		scene.scoreManager.CallEnd();
		// A score of 30 completes missions 8, 9 and 10 at once but not mission 11.
		Assert.True(new[] { 8, 9, 10 }.All(skin => scene.missions.missionsFinish[skin]));
		Assert.False(scene.missions.missionsFinish[11]);
		Assert.True(scene.scoreManager.allBalls[10].enabled);

		scene.scoreManager.CloseSkins();
		// Four more runs of 30 leave the pop-up closed until the fifth game, which completes
		// mission 24.
		for (int game = 2; game <= 5; game++) {
			scene.scoreManager.Reset();
			scene.scoreManager.AddBonusLevel(30);
			scene.scoreManager.CallEnd();
			Assert.Equal(game == 5, scene.scoreManager.popUpSkin.activeSelf);
		}
		Assert.True(scene.missions.missionsFinish[24]);
	}

	[Fact]
	public void CalendarDaysComeInOrderAndStopAfterTheSeventh() {
		for (int day = 1; day <= 8; day++) {
			// Setting the calendar time one second in the past makes each relaunch due a new day.
			// Days one to seven unlock missions 28 to 34 in order, with stars still at 0 before
			// day seven. The eighth relaunch shows no calendar, and the stars then stand at 300.
			PlayerPrefs.SetString("timeCalendar", UnbiasedTime.Instance.Now().AddSeconds(-1).ToBinary().ToString());
			Play("relaunch");
			Assert.Equal(day <= 7, scene.calendar.calendarGO.activeSelf);
			if (day < 7) {
				Assert.True(scene.missions.missionsFinish[27 + day]);
				Assert.False(scene.missions.missionsFinish[28 + day]);
				Assert.Equal(0, scene.stars.MyStars);
			}
		}
		Assert.True(scene.missions.missionsFinish[34]);
		Assert.Equal(300, scene.stars.MyStars);
	}
}
