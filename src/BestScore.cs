/*
 * Fills a result panel with the selected character's sprite (replaced by the Facebook profile
 * picture when logged in) and with the rank and score before and after, read from JSON. After
 * StartRankAni is called, Update counts both numbers from the before values toward the after
 * values over one second, then holds them at the after values. SettingBestInfo must run first so
 * that the four values are set before the animation starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using LitJson;

public class BestScore : MonoBehaviour
{
    public Image Pic;

    public Text Current_Rank;
    public Text Current_Score;

    public GameObject Rank_Arrow;
    public GameObject Score_Arrow;

    int m_iBefore_Rank;
    int m_iBefore_Score;
    int m_iAfter_Rank;
    int m_iAfter_Score;

    float m_fAniTime;

    bool m_bStartRankAni;

    public void SettingBestInfo(JsonData item)
    {
        // SelectChar is zero-based, so selection 0 becomes 1 and is formatted "00" to build
        // ".../dog01".
        int iIndex = DataControl.SelectChar + 1;
        string fileNmae = "Image/Character/dog" + iIndex.ToString("00");

        Pic.sprite = Resources.Load(fileNmae + "_front_01", typeof(Sprite)) as Sprite;

        if (FacebookControl.IsLoggedIn())
        {
            StartCoroutine(GetPicture(Pic, FacebookControl.GetUserId()));
        }

        // Each field goes through ToString and Convert.ToInt32, so non-numeric text throws a
        // FormatException here.
        m_iBefore_Rank = Convert.ToInt32(item["BEFORE_RANK"].ToString());
        m_iBefore_Score = Convert.ToInt32(item["BEFORE_SCORE"].ToString());
        m_iAfter_Rank = Convert.ToInt32(item["AFTER_RANK"].ToString());
        m_iAfter_Score = Convert.ToInt32(item["AFTER_SCORE"].ToString());

        Current_Rank.text = m_iBefore_Rank.ToString();
        Current_Score.text = m_iBefore_Score.ToString();

        // The rank arrow appears only when the rank changed, while the score arrow is always
        // shown.
        if (m_iBefore_Rank != m_iAfter_Rank)
        {
            Rank_Arrow.SetActive(true);
        }

        Score_Arrow.SetActive(true);
    }

    IEnumerator GetPicture(Image pImg, string szFb_Id)
    {
        // Polls up to 100 times at 0.1 s intervals, about ten seconds, and keeps the placeholder
        // sprite if no picture arrives.
        for (int i = 0; i < 100; i++)
        {
            Sprite FB_Sprite = FacebookControl.GetPiture(szFb_Id);
            if (FB_Sprite)
            {
                pImg.sprite = FB_Sprite;
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    void Update()
    {
        if (!m_bStartRankAni) return;

        m_fAniTime += Time.deltaTime;

        if (m_fAniTime <= 1.0f)
        {
            // With before 50, after 30 and 0.5 s elapsed, the shown value is 50 - (int)(20 * 0.5)
            // = 40; the cast truncates toward zero.
            int iShowRank = m_iBefore_Rank - (int)((m_iBefore_Rank - m_iAfter_Rank) * m_fAniTime);
            Current_Rank.text = iShowRank.ToString();

            int iShowScore = m_iBefore_Score - (int)((m_iBefore_Score - m_iAfter_Score) * m_fAniTime);
            Current_Score.text = iShowScore.ToString();
        }
        else
        {
            // The flag is never reset, so after one second the final values are rewritten every
            // frame.
            Current_Rank.text = m_iAfter_Rank.ToString();
            Current_Score.text = m_iAfter_Score.ToString();
        }
    }

    public void StartRankAni()
    {
        m_bStartRankAni = true;

        if(m_iBefore_Rank != m_iAfter_Rank)
        {
            Current_Rank.color = Color.green;
        }

        if(m_iBefore_Score != m_iAfter_Score)
        {
            Current_Score.color = Color.green;
        }
    }

    public void OnClickCloseOk()
    {
        gameObject.SetActive(false);
    }
}
