/*
 * Share result that adds the PostId string to the IResult members.
 */
namespace Facebook.Unity
{

    public interface IShareResult : IResult
    {
        string PostId
        {
            get;
        }
    }
}
