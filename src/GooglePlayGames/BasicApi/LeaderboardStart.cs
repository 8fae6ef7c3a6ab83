namespace GooglePlayGames.BasicApi {

    /// <summary>
    /// Leaderboard start position when loading
    /// leaderboard data.
    /// </summary>
    public enum LeaderboardStart {

        /// <summary>
        /// Start at the top of the leaderboard.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// Start centered at the player's score.
        /// </summary>
        PlayerCentered = 2
    };

}
