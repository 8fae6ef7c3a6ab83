namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// State of the quest.
    /// </summary>
    public enum QuestState
    {
        /// <summary>
        /// The quest is upcoming.
        /// </summary>
        Upcoming = 1,
        /// <summary>
        /// The quest is open and has not been completed.
        /// </summary>
        Open = 2,
        /// <summary>
        /// The quest is open and has been accepted by the player.
        /// </summary>
        Accepted = 3,
        /// <summary>
        /// The quest is open and has been completed by the player.
        /// The final milestone of the quest has been achieved,
        /// </summary>
        Completed = 4,
        /// <summary>
        /// The quest is no longer available to be completed by the player.
        /// </summary>
        Expired = 5,
        /// <summary>
        /// The quest is no longer able to be completed by this player.
        /// Some action has invalidated this accepted quest.
        /// </summary>
        Failed = 6
    }
}
