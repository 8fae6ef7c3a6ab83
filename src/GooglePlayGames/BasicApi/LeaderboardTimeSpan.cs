namespace GooglePlayGames.BasicApi {

    /// <summary>
    /// Time span for leaderboard data.
    /// </summary>
    public enum LeaderboardTimeSpan {

        /// <summary>
        /// Data for past day.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Data for past week.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Data for all time.
        /// </summary>
        AllTime = 3
    };

}
