namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The source from which to load data.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Load data from cache or network.
        /// </summary>
        ReadCacheOrNetwork = 0,
        /// <summary>
        /// Load data from the network only.
        /// </summary>
        ReadNetworkOnly = 1,
    }
}
