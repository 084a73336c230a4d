namespace Facebook.Unity
{
    /// <summary>
    /// Result from a login.
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Gets an access token based upon the response.
        /// </summary>
        /// <value>The access token.</value>
        AccessToken AccessToken
        {
            // Token granted by this login.
            get;
        }
    }
}
