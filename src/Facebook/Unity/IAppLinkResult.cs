/*
 * App link result extending IResult with read-only Url, TargetUrl and Ref strings, and an Extras
 * dictionary of further values.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{

    public interface IAppLinkResult : IResult
    {
        string Url
        {
            get;
        }

        string TargetUrl
        {
            get;
        }

        string Ref
        {
            get;
        }

        IDictionary<string, object> Extras
        {
            get;
        }
    }
}
