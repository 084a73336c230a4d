/*
 * For a given score, activates a frame and loads a Facebook picture for each friend in
 * DataControl.FriendList with exactly that score. Slots are filled in order up to Frame.Length.
 * Each picture is polled every 0.1 s, up to 100 tries, stopping at the first sprite returned.
 */
using UnityEngine;
using System.Collections;

public class FBSlotScript : MonoBehaviour {

    public GameObject[] Frame;
    public GameObject[] Slot;
    /// <summary>
    /// Kept across SetScore calls, so later calls append after earlier slots instead of restarting.
    /// </summary>
    int m_iSlot_Count;

	public void SetScore (int iScore) {
	    for (int i = 0; i < DataControl.FriendList.Count; i++)
        {
            if (System.Convert.ToInt32(DataControl.FriendList[i]["SCORE"].ToString()) == iScore)
                AddSlot(DataControl.FriendList[i]["FB_ID"].ToString());
        }
	}

    void AddSlot(string FB_Id)
    {
        // Frame and Slot share this index, so Slot must be at least as long as Frame.
        if (m_iSlot_Count >= Frame.Length)
            return;
        Frame[m_iSlot_Count].SetActive(true);
        StartCoroutine(GetPicture(Slot[m_iSlot_Count], FB_Id));
        m_iSlot_Count++;
    }

    IEnumerator GetPicture(GameObject pSlot, string szFb_Id)
    {
        SpriteRenderer pSpriteRenderer = pSlot.GetComponent<SpriteRenderer>();

        for (int i = 0; i < 100; i++)
        {
            Sprite FB_Sprite = FacebookControl.GetPiture(szFb_Id);
            if (FB_Sprite)
            {
                pSpriteRenderer.sprite = FB_Sprite;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
