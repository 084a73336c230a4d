using UnityEngine;
using System.Collections;
using LitJson;
using TapjoyUnity;

public class NetworkLib : MonoBehaviour {
    public delegate void ResultDelegateJsonData(JsonData item);
    public delegate void ResultDelegateTexture(Texture2D texture);
    public delegate void ResultDelegate();

    private float playTime = 0;
    private bool isTimeOut = false;
    private ResultDelegateJsonData resultDelegateJsonData = null;
    private ResultDelegateTexture resultDelegateTexture = null;
    private ResultDelegate resultDelegate = null;
    private System.Text.Encoding encoding = System.Text.Encoding.UTF8;
    private byte[] contTag = { 99, 111, 110, 116, 61 }; //"cont="
    private float timeOut = 5.0f; //5초체크
    private string sendPath = string.Empty; //전송받을 주소

    public static int GetOS() {
#if (UNITY_ANDROID)
        return 0;
#elif (UNITY_IOS)
        return 1;
#else
        return 2;
#endif
    }

    public void SetTimeOut(float _timeOut) {
        timeOut = _timeOut;
    }

    public void Send(string path, JsonData data, ResultDelegateJsonData _resultDelegate = null, ResultDelegate _errorDelegate = null) {
        StartCoroutine(SendData(path, data.ToJson(), _resultDelegate, _errorDelegate));
    }

    public void Send(string path, ResultDelegateTexture _resultDelegate = null, ResultDelegate _errorDelegate = null) {
        StartCoroutine(SendData(path, _resultDelegate, _errorDelegate));
    }
    
    private IEnumerator SendData(string path, string data = "{\"data\":0}", ResultDelegateJsonData _resultDelegate = null, ResultDelegate _errorDelegate = null) {
        sendPath = path;
        resultDelegateJsonData = _resultDelegate;
        resultDelegate = _errorDelegate;
        InitTimeOut();

        byte[] postData = Encode(data.ToCharArray());
        using (WWW www = new WWW(path, postData)) {
            yield return www;

            if (!isTimeOut && www.error == null) {
                JsonData item = null;
                try { item = LitJson.JsonMapper.ToObject(www.text); } catch (LitJson.JsonException) { }
                if (item != null && item.IsObject && item.Keys.Contains("RESULT") && item["RESULT"].ToString() == "SUCCESS") {
                    ExcuteResultDelegateJsonData(item);
                    yield break;
                }
            }
            
            if (!isTimeOut) {
                isTimeOut = true;
                ExcuteResultDelegate();
            }
            
            DestroyObject(gameObject);
        }
    }

    private IEnumerator SendData(string path, ResultDelegateTexture _resultDelegate = null, ResultDelegate _errorDelegate = null) {
        sendPath = path;
        resultDelegateTexture = _resultDelegate;
        resultDelegate = _errorDelegate;
        InitTimeOut();

        using (WWW www = new WWW(path)) {
            yield return www;

            if (!isTimeOut && www.error == null && www.texture != null) {
                ExcuteResultDelegateTexture(www.texture);
                yield break;
            }

            if (!isTimeOut) {
                ExcuteResultDelegate();
            }

            DestroyObject(gameObject);
        }
    }

    private void InitTimeOut() {
        playTime = 0;
        isTimeOut = false;

    }

    private void Update() {
        if (isTimeOut == false) {
            playTime += Time.deltaTime;
            if (playTime > timeOut) {
                isTimeOut = true;
                ExcuteResultDelegate();
            }
        }
    }

    private void ExcuteResultDelegateTexture(Texture2D texture) {
        if (resultDelegateTexture != null) {
            resultDelegateTexture(texture);
        }
        DestroyObject(gameObject);
    }

    private void ExcuteResultDelegateJsonData(JsonData item) {
        if (resultDelegateJsonData != null) {
            resultDelegateJsonData(item);
        }
        DestroyObject(gameObject);
    }

    private void ExcuteResultDelegate() {
        if (resultDelegate != null) {
            resultDelegate();
        }
	}

    public byte[] Encode(char[] text) {
        byte[] btEncodeData = encoding.GetBytes(text);
        byte[] sumData = encoding.GetBytes(string.Format("&sum={0}", GetCheckSum(btEncodeData)));
        byte[] newData = new byte[btEncodeData.Length + sumData.Length];

        System.Buffer.BlockCopy(btEncodeData, 0, newData, 0, btEncodeData.Length);
        System.Buffer.BlockCopy(sumData, 0, newData, btEncodeData.Length, sumData.Length);

        byte key = 21; //설정 xor값

        for (int i = 0; i < newData.Length; ++i) {
            newData[i] = (byte)(newData[i] ^ key);
        }

        byte[] res = encoding.GetBytes(System.Convert.ToBase64String(newData));
        byte[] postData = new byte[res.Length * 3];
        System.Buffer.BlockCopy(contTag, 0, postData, 0, contTag.Length);
        int idx = contTag.Length;

        for (int i = 0; i < res.Length; i++) {
            if (res[i].Equals(43)) {
                postData[idx++] = 37; //%
                postData[idx++] = 50; //2
                postData[idx++] = 66; //B
            }
            else {
                postData[idx++] = res[i];
            }
        }

        byte[] last = new byte[idx];
        System.Buffer.BlockCopy(postData, 0, last, 0, idx);

        return last;
    }

    private int GetCheckSum(byte[] data) {
        int sum = 0;
        for (int i = 0; i < data.Length; i++) {
            sum += data[i];
        }
        return (sum % 1000);
    }
}
