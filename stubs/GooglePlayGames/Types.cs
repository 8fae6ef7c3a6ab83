// Stand-in for the Google Play Games plugin's types that the game's declarations name (declarations only).
namespace GooglePlayGames.BasicApi {
	public enum CommonStatusCodes {}
	public enum ResponseStatus {}
	public class PlayerStats {}
}

namespace GooglePlayGames.BasicApi.Events {
	public interface IEvent {}
}

namespace GooglePlayGames.BasicApi.Multiplayer {
	public class Invitation {}
	public class TurnBasedMatch {}
}

namespace GooglePlayGames.BasicApi.Nearby {
	public struct EndpointDetails {}
}

namespace GooglePlayGames.BasicApi.SavedGame {
	public interface ISavedGameMetadata {}
}

namespace GooglePlayGames.Native.PInvoke {
	public class PlatformConfiguration {}
}
