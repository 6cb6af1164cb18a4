/// <summary>
/// Holds the leaderboard identifier as a compile-time string constant, readable without an
/// instance.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_score = "YOUR_LEADERBOARD_ID";
}
