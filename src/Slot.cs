/*
 * Fills one ranking row from a JSON entry: background, rank number, country flag, character
 * picture, name and score. After SlotSetting, Update polls FacebookControl for the entry's picture
 * every 0.1 s and replaces the character image once one is returned, stopping after a limited
 * number of tries.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class Slot : MonoBehaviour {
	
	public	GameObject[]	BgType;

	public	Text			t_RankNo; //등수
	public	Image			Flag;	//국기
	public	Image			Pic;	//페북 사진
	public	Text			t_Name;	//이름
	public	Text			t_Score;	//점수

	private string 			m_szFb_Id = "0";
	/// <summary>
	/// Starting above 0.1 makes the first Update poll immediately.
	/// </summary>
	private float			m_fDeltaTime = 1;
	/// <summary>
	/// The number of picture polls left; 100 polls at 0.1 s is about 10 s. It starts at 100, so
	/// polling runs even before SlotSetting, using the id "0".
	/// </summary>
	private int				m_iLoadFaceBookCount = 100;


	/// <summary>
	/// 슬롯에 들어가는 정보를 설정해줍니다.
	/// </summary>
	public void SlotSetting(int i_rank, bool b_you, JsonData RankData)
	{
		/* Bg Type Setting */
		if(i_rank % 2 == 0)
		{
			// Even ranks switch BgType[0] off and BgType[1] on, and the player's own row switches
			// BgType[2] on.
			BgType[0].SetActive(false);
			BgType[1].SetActive(true);
		}

		if(b_you)
		{
			BgType[0].SetActive(false);
			BgType[2].SetActive(true);
		}

		/* Rank Setting */
		t_RankNo.text = i_rank.ToString();

		/* Flag Setting */
		string Flag_Url = "Image/Rank/Flag/flag_" + RankData["COUNTRY"].ToString();
		Flag.sprite = Resources.Load(Flag_Url, typeof(Sprite)) as Sprite;

		/* flag NotFind Check */
		if(Flag.sprite == null)
		{
			// A country with no matching flag sprite falls back to flag_UN.
			Flag.sprite = Resources.Load("Image/Rank/Flag/flag_UN", typeof(Sprite)) as Sprite;
		}

		/* 저장된 캐릭터 */
		int SaveChar = System.Convert.ToInt32( RankData["DOG_INDEX"].ToString() ) + 1;

		// DOG_INDEX is zero-based, so 1 is added and the result is formatted with two digits; for
		// example, index 4 gives dog05_front_01.
		Pic.sprite = Resources.Load("Image/Character/dog"+SaveChar.ToString("00")+"_front_01", typeof(Sprite)) as Sprite;

		/* 페이스북 정보 */
		m_szFb_Id = RankData["FB_ID"].ToString();

		// A non-zero FB_ID restarts picture polling, while an id of "0" leaves the counter as it
		// was.
		if(m_szFb_Id != "0")
		{
			m_iLoadFaceBookCount = 100;
		}

		/* Name Setting */
		if(b_you)
		{
			// The name falls back in order: "You" for the player, then a non-empty FB_NAME when
			// there is a Facebook id, then "User #" with TEMP_NAME.
			t_Name.text = "You";
		}
		else if( RankData["FB_ID"].ToString() != "0" && 
		         RankData["FB_NAME"] != null &&
		         RankData["FB_NAME"].ToString() != string.Empty 
		        )
		{
			t_Name.text = RankData["FB_NAME"].ToString();
		}
		else 
		{
			t_Name.text = "User #" + RankData["TEMP_NAME"].ToString();
		}


		/* Score Setting */
		t_Score.text = RankData["SCORE"].ToString();

	}


	void Update () {
		if(m_iLoadFaceBookCount > 0)
		{
			m_fDeltaTime += Time.deltaTime;

			// Subtracting 0.1 instead of resetting to zero keeps the poll interval steady across
			// uneven frames.
			if(m_fDeltaTime > 0.1f)
			{
				m_fDeltaTime -= 0.1f;

				// On success the counter is set to 0 and then decremented to -1 below; either
				// value ends polling.
				Sprite picture = FacebookControl.GetPiture(m_szFb_Id);
				
				if(picture)
				{
					Pic.sprite = picture;
					m_iLoadFaceBookCount = 0;
				}

				m_iLoadFaceBookCount--;
			}
		}
	}
}
