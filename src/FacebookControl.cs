using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Wraps the Facebook SDK: init, login, the player's profile and friend ids, and a cache of profile
/// pictures. User id "0" means no account.
/// </summary>
public class FacebookControl : MonoBehaviour
{
	public delegate void ResultDelegate(bool result);

	//////////////////////////////
	//  Singleton Implementate	//
	//////////////////////////////
	private static FacebookControl inst = null;
	private static System.Object lockObj = new System.Object();
	/////////////////////////////////

	private Dictionary<string, string> names = new Dictionary<string, string>();
	private List<string> friendIds = new List<string>();
	private Dictionary<string, Sprite> pictures = new Dictionary<string, Sprite>();
	private HashSet<string> loadingPictures = new HashSet<string>();

	public static void Init(ResultDelegate resultDelegate)
	{
		if (FB.IsInitialized)
		{
			resultDelegate(true);
			return;
		}

		FB.Init(() => resultDelegate(FB.IsInitialized));
	}

	public static bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	public static void Login(ResultDelegate resultDelegate)
	{
		FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" },
			(ILoginResult result) => resultDelegate(result.Error == null && !result.Cancelled && FB.IsLoggedIn));
	}

	/// <summary>
	/// Loads the player's id, name and friend ids, the player's own among them.
	/// </summary>
	public static void LoadUserInfo(ResultDelegate resultDelegate)
	{
		FB.API("/me?fields=id,name,friends", HttpMethod.GET, (IGraphResult result) => Inst.CallbackUserInfo(result, resultDelegate));
	}

	private void CallbackUserInfo(IGraphResult result, ResultDelegate resultDelegate)
	{
		if (result.Error != null || result.ResultDictionary == null)
		{
			resultDelegate(false);
			return;
		}

		names[result.ResultDictionary["id"].ToString()] = result.ResultDictionary["name"].ToString();

		friendIds.Clear();
		// The player's own id is listed too: the friends tab shows the player among the friends.
		friendIds.Add(result.ResultDictionary["id"].ToString());
		object friends;
		if (result.ResultDictionary.TryGetValue("friends", out friends))
		{
			foreach (object friend in (List<object>)((Dictionary<string, object>)friends)["data"])
			{
				friendIds.Add(((Dictionary<string, object>)friend)["id"].ToString());
			}
		}

		resultDelegate(true);
	}

	public static void LogOut()
	{
		FB.LogOut();
		Inst.friendIds.Clear();
	}

	public static string GetUserId()
	{
		if (!IsLoggedIn()) return "0";
		return AccessToken.CurrentAccessToken.UserId;
	}

	public static string GetName(string id)
	{
		string name;
		return Inst.names.TryGetValue(id, out name) ? name : string.Empty;
	}

	public static List<string> GetFriendIds()
	{
		return new List<string>(Inst.friendIds);
	}

	/// <summary>
	/// The cached picture, or null while it loads: the first call for an id starts the load.
	/// </summary>
	public static Sprite GetPiture(string id)
	{
		if (id == "0") return null;

		Sprite picture;
		if (Inst.pictures.TryGetValue(id, out picture)) return picture;

		if (Inst.loadingPictures.Add(id))
		{
			FB.API("/" + id + "/picture?type=square", HttpMethod.GET, (IGraphResult result) => Inst.CallbackPicture(id, result));
		}
		return null;
	}

	private void CallbackPicture(string id, IGraphResult result)
	{
		loadingPictures.Remove(id);
		if (result.Error != null || result.Texture == null) return;

		pictures[id] = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
	}

	private static FacebookControl Inst
	{
		get
		{
			if(inst == null)
			{
				lock(lockObj)
				{
					if(inst == null)
					{
						inst = Factory.MakeFacebookControlDontDestroy();
					}
				}
			}

			return inst;
		}
	}
}
