namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Quest milestone state.
    /// </summary>
    public enum MilestoneState
    {
        /// <summary>
        /// The quest has been accepted, but some action must
        /// be performed for this specific milestone to be recorded
        /// as started. Some milestones are started implicitly,
        /// such as when the quest is owned by the player.
        /// So, this should not be checked each time a new message is received, as
        /// this value can change without receiving a message.
        /// </summary>
        NotStarted = 1,
        /// <summary>
        /// The player has not yet completed this milestone.
        /// </summary>
        NotCompleted = 2,
        /// <summary>
        /// The player has completed this milestone, but has
        /// not yet claimed their reward.
        /// </summary>
        CompletedNotClaimed = 3,
        /// <summary>
        /// The player has claimed their reward from this milestone.
        /// </summary>
        Claimed = 4
    }
}
