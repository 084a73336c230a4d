/*
 * Group creation result that adds the GroupId string to the IResult members.
 */
namespace Facebook.Unity
{

    public interface IGroupCreateResult : IResult
    {
        string GroupId
        {
            get;
        }
    }
}
