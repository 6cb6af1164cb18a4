using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh install of the host's scene, with the same random draws, an English
/// system, an unpaid store and what the game prints kept in output.
/// </summary>
public abstract class GameTest {
	protected StringWriter output = new StringWriter();
	protected GameScene scene;

	protected GameTest() {
		Console.SetOut(output);
		Environment.SetEnvironmentVariable("LC_ALL", "C");
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		UnityEngine.Random.InitState(7);
		UnityPurchasing.paid = false;
		scene = GameScene.FreshInstall();
	}

	/// <summary>
	/// Runs the host's commands and returns what the game printed meanwhile.
	/// </summary>
	protected string Play(params string[] lines) {
		int start = output.ToString().Length;
		foreach (string line in lines) {
			scene = scene.Run(line);
		}
		return output.ToString().Substring(start);
	}

	/// <summary>
	/// Ball n goes through detectors 1 and 2, touching the basket on the way unless it is a perfect.
	/// </summary>
	protected string Basket(int ball, bool perfect) {
		return Play("ball " + ball + " enters detector1") + (perfect ? "" : Play("ball " + ball + " hits basket")) + Play("ball " + ball + " enters detector2");
	}

	protected void WaitFor(Func<bool> condition, float seconds) {
		for (int frames = (int)(seconds * 60); frames > 0 && !condition(); frames--) {
			scene.Wait(1f / 60);
		}
		Assert.True(condition());
	}
}
