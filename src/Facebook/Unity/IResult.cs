using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Result from a request.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets any error description from the server. Null if no error.
        /// </summary>
        /// <value>Any error description from the server.</value>
        string Error
        {
            // Null means the request succeeded, so test this before reading ResultDictionary.
            get;
        }

        /// <summary>
        /// Gets the result's response parsed up into a dictionary.
        /// </summary>
        /// <value>The result's response parsed up into a dictionary.</value>
        IDictionary<string, object> ResultDictionary
        {
            get;
        }

        /// <summary>
        /// Gets the raw result if it is a string, otherwise, it's null.
        /// </summary>
        /// <value>The raw result.</value>
        /// <remarks>
        /// Don't access this unless you really need to. The SDK handles response parsing via the dictionary above.
        /// </remarks>
        string RawResult
        {
            get;
        }

        /// <summary>
        /// Gets a value indicating whether the user canceled the request.
        /// </summary>
        /// <value><c>true</c> if user canceled; otherwise, <c>false</c>.</value>
        bool Cancelled
        {
            get;
        }
    }
}
