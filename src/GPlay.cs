/// <summary>
/// Groups string constants that name one leaderboard and five achievements. Callers refer to these
/// fields rather than repeating the identifier strings.
/// </summary>
public static class GPlay
{
    public const string leaderboard_stars_collected = "LEADERBOARD_STARS_COLLECTED_ID";
    public const string achievement_all_star = "ACHIEVEMENT_ALL_STAR_ID";
    public const string achievement_super_dragon = "ACHIEVEMENT_SUPER_DRAGON_ID";
    public const string achievement_explotion_master = "ACHIEVEMENT_EXPLOTION_MASTER_ID";
    public const string achievement_investigator = "ACHIEVEMENT_INVESTIGATOR_ID";
    public const string achievement_without_a_scrach = "ACHIEVEMENT_WITHOUT_A_SCRACH_ID";
}
