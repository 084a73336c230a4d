/*
 * Drives the character selection panel. It moves a SliderMenu to the saved character and tints
 * each character button by whether it is usable. It also shows the action buttons for the
 * character under the slider. Update_Select_Dog does the full refresh. SliderMenu calls
 * SelectChange on each scroll, which refreshes only the name and buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectDogScript : MonoBehaviour {
	public Text m_szName;
	public GameObject SelectButton;
	public GameObject BuyButton;
	public GameObject LockButton;
	public GameObject RestoreButton;
	public GameObject FbLoginButton;
	public GameObject AppRateButton;
	public GameObject FbLikeButton;

	public GameObject pickNewDog;
	public Button pickNewDogButton;
	public Animator pickNewDogAnimator;

	/// <summary>
	/// Stays -1 until Update_Select_Dog runs with isMoveStartPos true or the slider reports a
	/// change.
	/// </summary>
	public int m_iSelectIndexUI = -1;

	void Start () {
	
	}

	private void SetPickNewDog()
	{
		if( DataControl.IsMaxUsableChar() == true )
		{
			pickNewDog.SetActive( false );
		}
		else
		{
			pickNewDog.SetActive( true );
			// Below the cost, the pick button stays visible but is disabled and stops animating.
			if( DataControl.Point < DataControl.iGetPointCost )
			{
				pickNewDogButton.interactable = false;
				pickNewDogAnimator.enabled = false;
			}
			else
			{
				pickNewDogAnimator.enabled = true;
				pickNewDogButton.interactable = true;
			}
		}
	}

	public void Update_Select_Dog(bool isMoveStartPos = true) {
		SliderMenu m_Script = GetComponentInChildren<SliderMenu> ();

		// Passing false leaves the slider and m_iSelectIndexUI where the user left them.
		if( isMoveStartPos == true )
		{
			m_Script.Select_Start_Position (DataControl.SelectChar);
			m_iSelectIndexUI = DataControl.SelectChar;
		}

		m_Script.SetDelegateSelectChange (SelectChange);

		for (int i=0; i<DataControl.iCharCount; i++) {
			Set_Select_Dog_Image(i, DataControl.GetUsableChar(i));
		}

		Update_Name_Button ();

		SetPickNewDog();
	}

	private void Set_Select_Dog_Image(int iIndex, bool bFlag) {
		string szName = "Button ";
		Image[] children = GetComponentsInChildren<Image> ();

		// Buttons are numbered from 01, so index 0 maps to "Button 01".
		iIndex++;
		szName += iIndex.ToString ("00");

		foreach (Image img in children) {
			if(img.name == szName) {
				if(bFlag) {
					// Usable characters show in full color, and locked ones as black silhouettes.
					img.color = new Color(1,1,1,1);
				} else {
					img.color = new Color(0,0,0,1);
				}
				break;
			}
		}
	}

	public void SelectChange(int iSelect) {
		m_iSelectIndexUI = iSelect;
		Update_Name_Button ();
	}

	private void Update_Name_Button () {

		m_szName.text = DataControl.GetNameChar(m_iSelectIndexUI);

		// Every button is hidden first, so only those for the current index end up visible.
		SelectButton.SetActive(false);
		BuyButton.SetActive(false);
		LockButton.SetActive(false);
		FbLoginButton.SetActive(false);
		AppRateButton.SetActive(false);
		FbLikeButton.SetActive(false);
		
		if (DataControl.GetUsableChar(m_iSelectIndexUI)) {
			SelectButton.SetActive(true);
		} else {
			// For locked characters, index 2 asks for a social login, 3 for an app rating and 4
			// for a like. Indices 0, 1 and 5 or above show Buy and Lock.
			if(m_iSelectIndexUI == 0) {
				BuyButton.SetActive(true);
				LockButton.SetActive(true);
			} else if(m_iSelectIndexUI == 1) {
				BuyButton.SetActive(true);
				LockButton.SetActive(true);
			} else if(m_iSelectIndexUI == 2) {
				FbLoginButton.SetActive(true);
			} else if(m_iSelectIndexUI == 3) {
				AppRateButton.SetActive(true);
			} else if(m_iSelectIndexUI == 4) {
				FbLikeButton.SetActive(true);
			} else {
				BuyButton.SetActive(true);
				LockButton.SetActive(true);
			}
		}
	}
}
