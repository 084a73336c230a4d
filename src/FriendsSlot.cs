/*
 * Builds the friends ranking list with one copy of the Slot prefab per entry of
 * DataControl.FriendList, stacked under FriendsTransform. Each row's Slot is filled with its
 * 1-based rank, whether the entry's FB_ID is the logged-in user's, and the entry itself. Rank
 * calls MakeFriendsSlot again once friend data has loaded.
 */
using UnityEngine;
using LitJson;

public class FriendsSlot : MonoBehaviour {


	public UnityEngine.UI.ScrollRect scrollRect;


	public GameObject	Slot;
	public Transform	FriendsTransform;

	void Start()
	{
		MakeFriendsSlot();
		scrollRect.verticalNormalizedPosition = 1;
	}
	
	/// <summary>
	/// 슬롯을 FriendData를 기준으로 Make해줍니다.
	/// </summary>
	public void MakeFriendsSlot()
	{
		// Old rows are destroyed first so that a repeat call does not stack new rows on top of
		// stale ones.
		foreach (Transform child in FriendsTransform)
		{
			Destroy(child.gameObject);
		}

		int i_count = DataControl.FriendList.Count;

		for(int i = 0 ; i < i_count ; i++)
		{
			int i_rank = i + 1;
			GameObject SlotCopy = Instantiate(Slot);
			Transform CopyTransform = SlotCopy.transform;
			SlotCopy.name = "Slot_"+i.ToString();
			CopyTransform.SetParent(FriendsTransform);
			SlotCopy.transform.localScale = new Vector3(1f, 1f, 1f);


			int i_dis = 46;
			float f_Base_y = 0;
			// Row i sits 46 units per step below the top; for example, row 3 is placed at y =
			// -138.
			CopyTransform.localPosition = new Vector3( 0, (f_Base_y + (-i_dis*i)), SlotCopy.transform.localPosition.z);


			bool b_you = false;
			if(DataControl.FriendList[i]["FB_ID"].ToString() == FacebookControl.GetUserId ())
			b_you = true;

			SlotCopy.GetComponent<Slot>().SlotSetting(i_rank, b_you, DataControl.FriendList[i] );
		}


		// The content height matches the rows so the scroll view covers the whole list; for
		// example, 10 friends give a height of 460.
		FriendsTransform.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(450, 46 * i_count) ;
	}


}
