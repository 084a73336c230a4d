/*
 * Shows the global ranking. Start first creates one Slot row per entry of RankData's GLOBAL_RANK
 * list, then fills the rows, then scrolls to the top. Creation and filling are split so that
 * GlobalSlot_Data_Update can refresh the existing rows with new data without rebuilding them, as
 * Rank does after a Facebook id reply. The separate GlobalMyInfo_Slot is filled with the player's
 * own rank and MY_DATA entry.
 */
using UnityEngine;
using LitJson;

public class GlobalSlot : MonoBehaviour {
	
	public UnityEngine.UI.ScrollRect scrollRect;
	
	public GameObject	Slot;
	public Transform	GlobalTransform;

	public Slot			GlobalMyInfo_Slot;


	public Slot[]		Slot_List;

	/// <summary>
	/// This is set only once the rows exist; until then GlobalSlot_Data_Update returns without
	/// doing anything.
	/// </summary>
	private bool		m_bSlot_Init;

	void Start () {
		GlobalSlot_Make();
		GlobalSlot_Data_Update();

		scrollRect.verticalNormalizedPosition = 1;
	}
	
	/// <summary>
	/// 슬롯을 Rank 데이터를 기준으로 Make해줍니다.
	/// </summary>
	private void GlobalSlot_Make()
	{
		// If there is no rank data, no rows are made, and m_bSlot_Init stays false.
		if(DataControl.RankData == null)
			return;

		JsonData RankList = DataControl.RankData["GLOBAL_RANK"];
		int i_count = RankList.Count;

		Slot_List = new Slot[i_count];

		m_bSlot_Init = true;

		for(int i = 0 ; i < i_count ; i++)
		{
			GameObject SlotCopy = Instantiate(Slot);
			Transform CopyTransform = SlotCopy.transform;
			
			SlotCopy.name = "Slot_"+i.ToString();
			CopyTransform.SetParent(GlobalTransform);
			SlotCopy.transform.localScale = new Vector3(1f, 1f, 1f);

			int i_dis = 46;
			float f_Base_y = 0;
			CopyTransform.localPosition = new Vector3( 0, (f_Base_y + (-i_dis*i)), SlotCopy.transform.localPosition.z);

			Slot_List[i] = SlotCopy.GetComponent<Slot>();
		}

		GlobalTransform.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(450, 46 * i_count) ;
	}

	
	/// <summary>
	/// Rank 슬롯안에 들어가 있는 데이터를 최신 데이터로 변경하여 표기해줍니다.
	/// </summary>
	public void GlobalSlot_Data_Update()
	{
		if(!m_bSlot_Init)
			return;

		if(Slot_List == null)
			return;

		if(DataControl.RankData == null)
			return;

		// MY_GLOBAL_RANK is parsed from its text form.
		int MyGlobalRank = System.Convert.ToInt32( DataControl.RankData["MY_GLOBAL_RANK"].ToString() );
		GlobalMyInfo_Slot.SlotSetting( MyGlobalRank, true, DataControl.RankData["MY_DATA"] );

		JsonData RankList = DataControl.RankData["GLOBAL_RANK"];
		int i_count = RankList.Count;

		// Rows map one-to-one to the entries counted in GlobalSlot_Make, so the list length here
		// must not exceed Slot_List.
		for(int i = 0 ; i < i_count ; i++)
		{
			int i_rank = i+1;
			// A row is marked as the player's when its 1-based rank equals MY_GLOBAL_RANK; for
			// example, rank 5 highlights Slot_List[4].
			bool b_you = (MyGlobalRank == i_rank);
			Slot_List[i].SlotSetting(i_rank, b_you, RankList[i]);
		}
	}
}
