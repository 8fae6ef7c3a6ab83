// Stand-in for the Google Play services (Com.Google.Android.Gms) wrapper types the game's declarations name (declarations only).
namespace Com.Google.Android.Gms.Common.Api {
	public class GoogleApiClient {}
	public class PendingResult<R> {}
	public class Status {}
}

namespace Com.Google.Android.Gms.Games.Stats {
	public interface PlayerStats {}
	public class Stats_LoadPlayerStatsResultObject {}
}
