/*
 * Result codes for initialization: success, version update required, or internal error.
 */
namespace GooglePlayGames.BasicApi.Nearby
{
    public enum InitializationStatus
    {
        Success = 0,
        VersionUpdateRequired = 1,
        InternalError = 2,
    }
}
