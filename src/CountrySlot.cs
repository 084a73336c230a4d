/*
 * Builds a scrolling list of country ranking rows from DataControl.RankData and fills them. Start
 * first creates one row per COUNTRY_RANK entry, then fills those rows and the player's own row,
 * then scrolls to the top. Filling relies on the rows existing first, which m_bSlot_Init records.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class CountrySlot : MonoBehaviour {
    public ScrollRect scrollRect;
    public GameObject Slot;
    public Transform CountryTransform;
    public Slot CountryMyInfo_Slot;
    public Slot[] Slot_List;
    bool m_bSlot_Init;
    void Start () {
        CountrySlot_Make();
        CountrySlot_Data_Update();
        // A normalized value of 1 puts the vertical scroll at the top.
        scrollRect.verticalNormalizedPosition = 1;
    }
    void CountrySlot_Make() {
        if (DataControl.RankData == null) return;
        JsonData countryList = DataControl.RankData["COUNTRY_RANK"];
        int Cnt = countryList.Count;
        Slot_List = new Slot[Cnt];
        m_bSlot_Init = true;
        for (int i = 0; i < Cnt; i++) {
            GameObject clone = Instantiate(Slot);
            Transform cloneTr = clone.transform;
            clone.name = "Slot_" + i.ToString();
            cloneTr.SetParent(CountryTransform);
            clone.transform.localScale = new Vector3(1, 1, 1);
            // Rows stack downward 46 units apart, so row 3 sits at y = -138.
            cloneTr.localPosition = new Vector3(0, -46 * i, clone.transform.localPosition.z);
            Slot_List[i] = clone.GetComponent<Slot>();
        }
        // The content height matches the rows so scrolling reaches the last one; 10 rows give 460.
        CountryTransform.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(450, 46 * Cnt);
    }
    public void CountrySlot_Data_Update() {
        if (!m_bSlot_Init) return;
        if (Slot_List == null) return;
        if (DataControl.RankData == null) return;

        int MyCountryRank = Convert.ToInt32(DataControl.RankData["MY_COUNTRY_RANK"].ToString());

        CountryMyInfo_Slot.SlotSetting(MyCountryRank, true, DataControl.RankData["MY_DATA"]);

        JsonData countryList = DataControl.RankData["COUNTRY_RANK"];

        int Cnt = countryList.Count;
        for (int i = 0; i < Cnt; i++) {
            int nRank = i + 1;
            // Rank is list position plus one, and only the row matching MY_COUNTRY_RANK is flagged
            // as the player's.
            Slot_List[i].SlotSetting(nRank, MyCountryRank == nRank, countryList[i]);
        }
    }
}
