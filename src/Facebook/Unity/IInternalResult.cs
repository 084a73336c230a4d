namespace Facebook.Unity
{
    /// <summary>
    /// Adds the id that matches a platform response to the callback waiting for it.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Gets the callback id.
        /// </summary>
        /// <value>The callback id.</value>
        string CallbackId
        {
            get;
        }
    }
}
