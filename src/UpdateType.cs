namespace FlareNet.Core
{
    /// <summary>
    /// Specifies the type of an update.
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// The default update type.
        /// </summary>
        None,

        /// <summary>
        /// A normal update.
        /// </summary>
        Normal,

        /// <summary>
        /// A mandatory update.
        /// </summary>
        Required
    }
}
