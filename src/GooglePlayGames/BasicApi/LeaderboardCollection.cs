namespace GooglePlayGames.BasicApi {

    /// <summary>
    /// Leaderboard collections. Used when loading leaderboard
    /// or achievement data to indicate whether this should be
    /// restricted to social scores.
    /// </summary>
    public enum LeaderboardCollection {

        /// <summary>
        /// Load scores from all players.
        /// </summary>
        Public = 1,

        /// <summary>
        /// Load scores only from social groups.
        /// </summary>
        Social = 2
    };
}
