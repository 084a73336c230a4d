/*
 * Holds the game's shared state behind one lazily created instance: scores, points, unlocked
 * characters, the user id, continue state, rank and friend data, and timed event data. Stored
 * values are IntEncrypt objects built in InitData from a default, a name and a flag, while the
 * rest are plain fields. InitData also starts NetworkControl and Tapjoy. When a user id is already
 * known, it starts a ten-minute event poll whose reply sets the countdown that Update lowers each
 * second. Friend data is fetched per friend and sorted once every reply or error has arrived.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using LitJson;

public class DataControl : MonoBehaviour
{
	//////////////////////////////
	//  Singleton Implementate	//
	//////////////////////////////
	private static DataControl inst = null;
	private static System.Object lockObj = new System.Object();
	/////////////////////////////////
	
	private void InitData()
	{
		// The guard makes repeat Init calls harmless, since the Inst getter already runs this
		// once.
		if(!isInit)
		{
			isInit = true;
			isRegistAdsId = new IntEncrypt(0, "isRegistAdsId", true);
			score = new IntEncrypt(0, "score", false);
			best_score = new IntEncrypt(0, "best_score", true);
			// Points start from a default of 200.
			point = new IntEncrypt(200, "point", true);
			isOpenJalterenGameAds = new IntEncrypt(0, "isOpenJalterenGameAds", false);
		
			selectchar = new IntEncrypt(0, "SelectChar", true);
			UsableChar = new IntEncrypt[iCharCount];
			UsableChar[0] = new IntEncrypt(1, "UsableChar0", true);
			for(int i = 1; i < iCharCount; i++)
			{
				UsableChar[i] = new IntEncrypt(0, "UsableChar" + i, true);
			}
			NameChar = new string[iCharCount];
			// Names fill indices 0 to 15, matching iCharCount of 16, and GetCharacterIndex matches
			// product ids against them.
			NameChar[0] = "Coni";//코니
			NameChar[1] = "Wolly";//월리
			NameChar[2] = "Bubba";//버바
			NameChar[3] = "Coca";//코카
			NameChar[4] = "Shiba";//시바
			NameChar[5] = "JJiny";//찌니
			NameChar[6] = "Bull";//매구
			NameChar[7] = "Hao";//하오
			NameChar[8] = "PomPom";//폼폼
			NameChar[9] = "Corgi";//코기
			NameChar[10] = "Hiro";//히로
			NameChar[11] = "Daisy";//데이지
			NameChar[12] = "Bella";//벨라
			NameChar[13] = "Max";//맥스
			NameChar[14] = "Chao";//차오
			NameChar[15] = "Coon";//쿤

			uid_1 = new IntEncrypt(0, "uid_1", true);
			uid_2 = new IntEncrypt(0, "uid_2", true);
			
			play_count = new IntEncrypt(0, "playcount", true);
			gacha_count = new IntEncrypt(0, "gachacount", true);
			continueCount = new IntEncrypt(0, "continueCount", false);
			
			NetworkControl.Init();
			
			CheckTapjoy();

			// Event polling starts here only for a known user; otherwise CheckEvent must be called
			// once a UID exists.
			if( GetUID() != 0 )		CheckEvent();
		}
	}
	
	void OnApplicationQuit()
	{
		// Saving on quit, pause and focus changes writes recent PlayerPrefs values to disk.
		PlayerPrefs.Save();
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		PlayerPrefs.Save();
	}
	
	void OnApplicationFocus (bool focusStatus)
	{
		PlayerPrefs.Save();
	}
	
	public static void Init()
	{
		Inst.InitData();
	}
	
	private IntEncrypt isRegistAdsId;
	public static int Score
	{
		get{ return Inst.score.Get(); }
		set{ Inst.score.Set(value); }
	}
	
	private IntEncrypt score;
	public static int EventTime
	{
		get{ return Inst.eventTime; }
		set{ Inst.eventTime = value; }
	}
	
	private IntEncrypt best_score;
	public static JsonData EventData
	{
		get{ return Inst.eventData; }
		set{ Inst.eventData = value; }
	}
	private IntEncrypt point;
	private IntEncrypt isOpenJalterenGameAds;
	private bool isInit = false;
	
	
	public static int Best_Score
	{
		get{ return Inst.best_score.Get(); }
		set{ Inst.best_score.Set(value); }
	}

	public static int Point
	{
		get{ return Inst.point.Get(); }
		set{ Inst.point.Set(value); }
	}
	
	
	public static bool IsOpenJalterenGameAds
	{
		get{ return Inst.isOpenJalterenGameAds.Get_Bool(); }
		set{ Inst.isOpenJalterenGameAds.Set_Bool(value); }
	}
	
	private IntEncrypt[] UsableChar;
	private IntEncrypt selectchar;
	private string[] NameChar;
	private IntEncrypt uid_1;
	private IntEncrypt uid_2;
	private IntEncrypt play_count;
	private IntEncrypt gacha_count;
	private IntEncrypt continueCount;
	private JsonData rank_data;
	public static int iCharCount = 16;
	public static int iContinueCost = 10;
	public static int iGetPointCost = 200;
	public static int iBuyPoint = 1200;
	
	public static int SelectChar
	{
		get{ return Inst.selectchar.Get(); }
		set{ Inst.selectchar.Set(value); }
	}
	
	/// <summary>
	/// True only when every one of the iCharCount characters is flagged usable.
	/// </summary>
	public static bool IsMaxUsableChar()
	{
		for( int i = 0; i < DataControl.iCharCount; i++ )
		{
			if( GetUsableChar( i ) == false )
			{
				return false;
			}
		}
		
		return true;
	}
	
	public static bool GetUsableChar( int iIndex )
	{
		return Inst.UsableChar[iIndex].Get_Bool();
	}
	
	public static void SetUsableChar( int iIndex, bool bFlag )
	{
		Inst.UsableChar[iIndex].Set_Bool( bFlag );
		// Each call triggers Send_Set_Char_Count, even one that leaves the flag unchanged.
		NetworkControl.Send_Set_Char_Count();
	}
	
	public static string GetNameChar( int iIndex )
	{
		return Inst.NameChar[iIndex];
	}
	
	public static void SetUID( long UID )
	{
		// Splits the id at 10,000,000 into two ints: 123456789012 stores 12345 and 6789012. The
		// high part must fit in an int, so ids must stay below about 2.1e16.
		Inst.uid_1.Set( (int)(UID/10000000) );
		Inst.uid_2.Set( (int)(UID%10000000) );
	}
	
	public static long GetUID()
	{
		long UID = 0;
		// The long literal makes the multiply happen in long, so 12345 times 10000000 rebuilds
		// 123450000000 without int overflow before 6789012 is added back.
		UID = Inst.uid_1.Get() * 10000000L;
		UID += Inst.uid_2.Get();
		return UID;
	}
	
	public static int PlayCount
	{
		get{ return Inst.play_count.Get(); }
		set{ Inst.play_count.Set(value); }
	}
	
	public static int GachaCount
	{
		get{ return Inst.gacha_count.Get(); }
		set{ Inst.gacha_count.Set(value); NetworkControl.Send_Set_Gacha_Count(); }
	}
	
	public static JsonData RankData	//Array
	{
		get{ return Inst.rank_data; }
		// Every assignment runs RankData_RemoveSamePic, so the value must be a non-null object
		// holding MY_DATA.FB_ID, GLOBAL_RANK and COUNTRY_RANK.
		set{ Inst.rank_data = value; RankData_RemoveSamePic(); }
	}

	private string androidRecommend;
	public static string AndroidRecommend
	{
		get{ return Inst.androidRecommend; }
		set{ Inst.androidRecommend = value; }
	}

	private string iosRecommend;
	public static string IosRecommend
	{
		get{ return Inst.iosRecommend; }
		set{ Inst.iosRecommend = value; }
	}

	private Queue<int> spawnQueue;
	private bool isContinue;
	private int continueScore;
	private int continueLevel;
	private int spawnCount;
	private int maxContinueCount = 5;
	private JsonData eventData;
	public static Queue<int> SpawnQueue
	{
		get{ return Inst.spawnQueue; }
		set{ Inst.spawnQueue = value; }
	}
	
	public static bool IsContinue
	{
		get{ return Inst.isContinue; }
		set{ Inst.isContinue = value; }
	}
	
	public static int ContinueCount
	{
		get{ return Inst.continueCount.Get(); }
		set{ Inst.continueCount.Set(value); }
	}
	
	public static int MaxContinueCount
	{
		get{ return Inst.maxContinueCount; }
	}
	
	public static int ContinueScore
	{
		get{ return Inst.continueScore; }
		set{ Inst.continueScore = value; }
	}
	
	public static int ContinueLevel
	{
		get{ return Inst.continueLevel; }
		set{ Inst.continueLevel = value; }
	}
	
	public static int SpawnCount
	{
		get{ return Inst.spawnCount; }
		set{ Inst.spawnCount = value; }
	}

	public static bool IsRegistAdsId
	{
		get{ return Inst.isRegistAdsId.Get_Bool(); }
		set{ Inst.isRegistAdsId.Set_Bool(value); }
	}

	/// <summary>
	/// Within each rank list, an FB_ID already seen at an earlier position is replaced with "0", so
	/// only its first appearance keeps it. "0" and the player's own id are never blanked. For ids
	/// A, B, A the third entry becomes "0".
	/// </summary>
	public static void RankData_RemoveSamePic()
	{
		string strMy_FB_ID = Inst.rank_data["MY_DATA"]["FB_ID"].ToString();
		JsonData array;
		for( int j = 0; j < 2; j++ )
		{
			if( j == 0 )
				array = Inst.rank_data["GLOBAL_RANK"];
			else
				array = Inst.rank_data["COUNTRY_RANK"];
			
			for( int i = 0; i < array.Count; i++ )
			{
				string fb_id = array[i]["FB_ID"].ToString();
				if( fb_id == "0" ) continue;
				if( fb_id == strMy_FB_ID ) continue;
				for( int k = 0; k < i; k++ )
				{
					if( fb_id == array[k]["FB_ID"].ToString() )
					{
						array[i]["FB_ID"] = "0";
						break;
					}
				}
			}
		}
	}

	public static void SetMyFacebookID( string FB_ID )
	{
		if( Inst.rank_data == null ) return;
		Inst.rank_data["MY_DATA"]["FB_ID"] = FB_ID;

		int iMyGlobalRank = System.Convert.ToInt32(RankData["MY_GLOBAL_RANK"].ToString());
		int iMyCountryRank = System.Convert.ToInt32(RankData["MY_COUNTRY_RANK"].ToString());
		
		// Ranks are 1-based, so rank 3 writes index 2, and a rank above a list's length skips that
		// list and only MY_DATA changes.
		if( iMyGlobalRank <= Inst.rank_data["GLOBAL_RANK"].Count )
		{
			Inst.rank_data["GLOBAL_RANK"][iMyGlobalRank-1]["FB_ID"] = FB_ID;
		}
		if( iMyCountryRank <= Inst.rank_data["COUNTRY_RANK"].Count )
		{
			Inst.rank_data["COUNTRY_RANK"][iMyCountryRank-1]["FB_ID"] = FB_ID;
		}
	}

	public static List<JsonData> FriendList
	{
		get{ return Inst.friend_list; }
		set{ Inst.friend_list = value; }
	}
	
	public static void CheckFriendData()
	{
		// Logging out clears the list and the check flag so the next logged-in call fetches
		// friends again.
		if (FacebookControl.IsLoggedIn() == false)
		{
			Inst.friend_list.Clear();
			Inst.m_bFacebook_Info_Check = false;
			Inst.m_iFacebook_Recv_Count = 0;
			return;
		}

		// Fetching runs once per login, and later calls return until a logout resets the flag.
		if (Inst.m_bFacebook_Info_Check)
			return;

		Inst.m_bFacebook_Info_Check = true;
		Inst.friend_list.Clear();
		List<string> list = FacebookControl.GetFriendIds();
		int count = list.Count;
		// The pending count is set before any request goes out. Each success or error lowers it,
		// and the last one sorts and sends the friend count. With no friends no request is sent,
		// so IsFacebookLoadDone is true at once but the sort and send do not run.
		Inst.m_iFacebook_Recv_Count = count;
		for (int i = 0; i < list.Count; i++)
		{
			NetworkControl.Send_Facebook_Info(list[i], new NetworkLib.ResultDelegateJsonData(Recv_Facebook_Info),new NetworkLib.ResultDelegate(Recv_Facebook_Info_Error));
		}
	}

	private static void Recv_Facebook_Info(JsonData item)
	{
		Inst.m_iFacebook_Recv_Count--;
		// A reply without DATA still counts toward finishing the load.
		if (item["DATA"] != null)
			Inst.friend_list.Add(item["DATA"]);

		if (IsFacebookLoadDone())
		{
			FriendData_Sort();
			NetworkControl.Send_Set_Friend_Count();
		}
	}

	private static void Recv_Facebook_Info_Error()
	{
		Inst.m_iFacebook_Recv_Count--;
		if (IsFacebookLoadDone())
		{
			FriendData_Sort();
			NetworkControl.Send_Set_Friend_Count();
		}
	}

	public static bool IsFacebookLoadDone()
	{
		if (Inst.m_iFacebook_Recv_Count <= 0) 
			return true;
		return false;
	}

	private static void FriendData_Sort()
	{
		// Sorts by SCORE descending: with a at 120 and b at 300 the result is 180, which is
		// positive, so b goes first.
		Inst.friend_list.Sort(delegate (JsonData a, JsonData b) 
		                      { return System.Convert.ToInt32(b["SCORE"].ToString()) - System.Convert.ToInt32(a["SCORE"].ToString()); });
	}

	public static void FriendData_MyData_Update()
	{
		for (int i = 0; i < Inst.friend_list.Count; i++)
		{
			// Updates only the first entry matching the logged-in user's id, then re-sorts so the
			// new best score takes its place.
			if (Inst.friend_list[i]["FB_ID"].ToString() == FacebookControl.GetUserId())
			{
				Inst.friend_list[i]["SCORE"] = Best_Score.ToString();
				break;
			}
		}
		FriendData_Sort();
	}

	public static int FriendData_GetCount(int iScore)
	{
		int iCount = 0;
		for (int i = 0; i < Inst.friend_list.Count; i++)
		{
			if (System.Convert.ToInt32(Inst.friend_list[i]["SCORE"].ToString()) == iScore)
			{
				iCount++;
			}
		}
		return iCount;
	}

	public static int GetCharacterIndex(string productId)
	{
		// Strips the product prefix by its length and compares the rest with each name lowercased,
		// so "shiba" maps to 4. The rest must already be lowercase, and -1 means no match.
		string dogPostfix = productId.Substring(IapControl.productDogPrefix.Length);
		for (int i = 0; i < Inst.NameChar.Length; i++)
		{
			if (Inst.NameChar[i].ToLower().Equals(dogPostfix))
			{
				return i;
			}
		}
		return -1;
	}
	
	public static void CheckAdsId()
	{
		Inst.RegistAdsID();
	}
	
	float playTime = 0;
	void Update()
	{
		playTime += Time.deltaTime;
		// One second is taken per frame and the remainder is kept: a 2.5 second frame lowers
		// EventTime by 1 and carries 1.5, which lowers it again the next frame. The count stops at
		// 0.
		if( playTime > 1.0f )
		{
			playTime -= 1;
			if( EventTime-1 < 0 )
			{
				EventTime = 0;
			}
			else
			{
				EventTime -= 1;	
			}
		}
	}
	
	private void CheckTapjoy()
	{
		TapjoyControl.Init( new TapjoyControl.ResultDelegateBool( CallbackTapjoyInit ) );
	}
	
	private void CallbackTapjoyInit( bool result )
	{
		if( result )
		{
			TapjoyControl.GetPoint( new TapjoyControl.ResultDelegateInt( CallbackTapjoyGetPoint ) );
		}
	}
	
	private void CallbackTapjoyGetPoint( int _point )
	{
		if( _point > 0 )
		{
			// Only a positive balance is added to Point and reported with the user id.
			Point += _point;
			NetworkControl.Send_Set_Tapjoy( GetUID().ToString(), _point, null, null );
		}
	}
	
	bool m_bFacebook_Info_Check = false;
	int m_iFacebook_Recv_Count = 0;

	List<JsonData> friend_list = new List<JsonData>();
	
	private void RegistAdsID()
	{
		// Registration needs a known user and an advertising id and happens once. The flag is set
		// only in the success callback, so a failed or skipped attempt runs again on the next
		// CheckAdsId.
		if (GetUID() == 0)
			return;
		if( IsRegistAdsId )
			return;
		string advertisingId = PluginsControl.GetAdId();
		
		if( advertisingId.Length > 0 )
			NetworkControl.Send_Set_AdsId( GetUID().ToString(), advertisingId, new NetworkLib.ResultDelegateJsonData( CallbackSetAdsId ), null );
	}
	
	private void CallbackSetAdsId( JsonData item )
	{
		IsRegistAdsId = true;
	}
	
	
	public static void CheckEvent()
	{
		// Each call starts another polling loop alongside any loop already running.
		Inst.StartCoroutineEvent();
	}
	
	private void StartCoroutineEvent()
	{
		StartCoroutine( CoroutineCheckEvent() );
	}
	
	IEnumerator CoroutineCheckEvent()
	{
		// Polls every 600 seconds for as long as this component runs, and a tick with no user id
		// sends nothing but keeps waiting.
		for(;;)
		{
			if( GetUID() != 0 )
			{
				NetworkControl.Send_Get_Event( GetUID().ToString(), new NetworkLib.ResultDelegateJsonData( CallbackGetEvent ),new NetworkLib.ResultDelegate(CallbackGetEventError));
			}
			yield return new WaitForSeconds(600);
		}
	}
	
	private void CallbackGetEvent( JsonData item )
	{
		EventData = item;
		if(item["TIME_EVENT_SECOND"]!=null)
		{
			// A reply without TIME_EVENT_SECOND keeps the current countdown, though EventData is
			// still replaced.
			EventTime = System.Convert.ToInt32( item["TIME_EVENT_SECOND"].ToString());
		}

	}
	private void CallbackGetEventError()
	{
		// A failed poll clears the event data but leaves the countdown running.
		EventData = null;
	}
	
	/// <summary>
	/// Countdown start in seconds, 21600 being six hours, used until an event reply sets it.
	/// </summary>
	private int eventTime = 21600;
	
	private static DataControl Inst
	{
		get
		{
			if(inst == null)
			{
				lock(lockObj)
				{
					if(inst == null)
					{
						// The second null test stops a thread that waited on the lock from
						// building a second instance.
						inst = Factory.MakeDataControlDontDestroy();
						inst.InitData();
					}
				}
			}
			
			return inst;
		}
	}
}
