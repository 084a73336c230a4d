/// <summary>
/// Holds one int as two differently scrambled copies so the plain value never sits in a field, and
/// can keep both copies in PlayerPrefs under the given key. The key string's character codes are
/// summed into a base that offsets fourteen constants. Set runs the value through a chain of XOR,
/// add and subtract steps with each key set, and Get undoes that chain in reverse order. If the two
/// decoded copies disagree, Get stores the default and returns it. Bool helpers map true and false
/// onto 1 and 0.
/// </summary>
public class IntEncrypt {
    private int m_iEncrypt1;
    private int m_iEncrypt2;

    private int m_iDefault;

    private int m_iEnc_Key;

    private string m_szKey = string.Empty;

    private bool m_bSave_Load;

    public IntEncrypt(int iDefault, string szKey, bool bSave_Load) {
        m_iDefault = iDefault;
        m_szKey = szKey;
        m_bSave_Load = bSave_Load;
        // Sums the UTF-16 code units of the key. For a key of "ab" the base is 97 + 98 = 195, so
        // GetKey1(0) gives 195 + 14404 = 14599. An empty key leaves the base at 0, and a null key
        // throws here.
        for(int i=0; i < m_szKey.Length; i ++) {
            m_iEnc_Key += System.Convert.ToInt32(m_szKey[i]);
        }

        // Must come after the key sum, because loading falls back to Set, which needs the keys.
        if(m_bSave_Load == true) {
            LoadData();
        }
    }

    public void Set(int iData) {
        // Arithmetic wraps on overflow in the default unchecked context, and Get's reverse chain
        // wraps the same way, so every int round-trips exactly.
        m_iEncrypt1 = (((((((((iData) ^ GetKey1(0)) + GetKey1(1)) ^ GetKey1(2)) - GetKey1(3)) ^ GetKey1(4)) + GetKey1(5)) ^ GetKey1(6)));
        m_iEncrypt2 = (((((((((iData) ^ GetKey2(0)) + GetKey2(1)) ^ GetKey2(2)) - GetKey2(3)) ^ GetKey2(4)) + GetKey2(5)) ^ GetKey2(6)));
        if(m_bSave_Load == true) {
            SaveData();
        }
	}
    
	public int Get() {
        int iData1 = (((((((((m_iEncrypt1) ^ GetKey1(6)) - GetKey1(5)) ^ GetKey1(4)) + GetKey1(3)) ^ GetKey1(2)) - GetKey1(1)) ^ GetKey1(0)));
        int iData2 = (((((((((m_iEncrypt2) ^ GetKey2(6)) - GetKey2(5)) ^ GetKey2(4)) + GetKey2(3)) ^ GetKey2(2)) - GetKey2(1)) ^ GetKey2(0)));

        if(iData1 == iData2) {
            return iData1;
        }
        else {
            // The copies no longer match, so the default is written back (and saved when
            // persistence is on) before it is returned.
            Set(m_iDefault);
            return m_iDefault;
        }
    }

    public void Set_Bool(bool bData) {
        if (bData) {
            Set(1);
        }
        else {
            Set(0);
        }
    }

    public bool Get_Bool() {
        int iData = Get();
        // Only a decoded value of exactly 1 reads as true; any other value, such as 2, reads as
        // false.
        if (iData == 1) {
            return true;
        }
        else {
            return false;
        }
    }

    public void InitData() {
        Set(m_iDefault);
    }

    private int GetKey1(int iKeyPos) {
        switch (iKeyPos) {
	        case 1:
	            return m_iEnc_Key + 10203;
	        case 2:
	            return m_iEnc_Key + 15223;
	        case 3:
	            return m_iEnc_Key + 53189;
	        case 4:
	            return m_iEnc_Key + 75223;
	        case 5:
	            return m_iEnc_Key + 65409;
	        case 6:
	            return m_iEnc_Key + 68802;
	        default:
	            return m_iEnc_Key + 14404;
		}
	}

    private int GetKey2(int iKeyPos) {
        switch (iKeyPos) {
	        case 1:
	            return m_iEnc_Key + 77472;
	        case 2:
	            return m_iEnc_Key + 64354;
	        case 3:
	            return m_iEnc_Key + 11761;
	        case 4:
	            return m_iEnc_Key + 87932;
	        case 5:
	            return m_iEnc_Key + 51288;
	        case 6:
	            return m_iEnc_Key + 17278;
	        default:
	            return m_iEnc_Key + 78742;
		}
	}

    private void SaveData() {
        UnityEngine.PlayerPrefs.SetInt(m_szKey+"_1", m_iEncrypt1);
        UnityEngine.PlayerPrefs.SetInt(m_szKey+"_2", m_iEncrypt2);
    }

    /// <summary>
    /// Both stored copies must exist. If either is missing, Set stores the default, which also
    /// saves both copies because persistence is on whenever this runs.
    /// </summary>
    private void LoadData() {
        if (UnityEngine.PlayerPrefs.HasKey(m_szKey + "_1") == true && UnityEngine.PlayerPrefs.HasKey(m_szKey + "_2") == true) {
            m_iEncrypt1 = UnityEngine.PlayerPrefs.GetInt(m_szKey + "_1");
            m_iEncrypt2 = UnityEngine.PlayerPrefs.GetInt(m_szKey + "_2");
        }
        else {
            Set(m_iDefault);
        }
    }
}
