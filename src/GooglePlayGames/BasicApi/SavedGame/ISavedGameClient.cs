/*
 * Declares the saved-game conflict callback, which gets a resolver plus the original and unmerged
 * versions with their data. It also declares the resolution strategies and the resolver through
 * which one metadata is chosen.
 */
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public delegate void ConflictCallback(
        IConflictResolver resolver,
        ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
        UseOriginal,
        UseUnmerged
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }
}
