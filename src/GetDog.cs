/*
 * Shows the result of a character draw: the name, three sprites loaded from Resources by a
 * one-based two-digit index (index 0 loads dog01), and a "new" mark for a first unlock. Select
 * saves the character and reloads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetDog : MonoBehaviour
{
    public Text m_szName;
    public Image m_walk_1;
    public Image m_walk_2;
    public Image m_front_1;

    int m_iSelectIndex;

    public GameObject NewImage;

    public void UpdateData(int iGetIndex, bool bNew)
    {
        m_iSelectIndex = iGetIndex;
        m_szName.text = DataControl.GetNameChar(m_iSelectIndex);
        
        int nIndex = m_iSelectIndex + 1;

        string szSkinName = "Image/Character/dog" + nIndex.ToString("00");

        m_walk_1.sprite = Resources.Load(szSkinName + "_walk_01", typeof(Sprite)) as Sprite;
        m_walk_2.sprite = Resources.Load(szSkinName + "_walk_02", typeof(Sprite)) as Sprite;
        m_front_1.sprite = Resources.Load(szSkinName + "_front_01", typeof(Sprite)) as Sprite;

        NewImage.SetActive(bNew);
    }

    public void NewSound()
    {
        // The "new" sound plays only while the new mark is showing.
        if (NewImage.activeSelf)
        {
            SfxControl.Play("new");
        }
    }

    public void PlaySfxbyName(string str)
    {
        SfxControl.Play(str);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Select()
    {
        DataControl.SelectChar = m_iSelectIndex;
        SceneControl.MoveGameScene(transform.parent);
    }
}
