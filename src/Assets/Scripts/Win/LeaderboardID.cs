// The native leaderboards, reported by id (NativeExtern.Leaderboard_Report / Leaderboard_UpdateReport).
// The worlds' score boards take the ids 0 to 5 (World.UpdateAggregate reports by world index), these come after them.
public enum LeaderboardID
{
	FLOWERS_LAUNCHED = 6,
	FOXFIRES_COLLECTED
}
