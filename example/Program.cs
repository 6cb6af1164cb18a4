using System;

public static class Program {

	/// <summary>
	/// A fresh install, then one command a line from stdin until it ends.
	/// </summary>
	public static void Main() {
		GameScene scene = GameScene.FreshInstall();
		string line;
		while ((line = Console.ReadLine()) != null) {
			try {
				scene = scene.Run(line) ?? Unknown(scene, line);
			} catch (Exception e) {
				Console.WriteLine(e.GetType().Name + ": " + e.Message);
			}
		}
	}

	static GameScene Unknown(GameScene scene, string line) {
		Console.WriteLine("unknown command: " + line);
		return scene;
	}
}
