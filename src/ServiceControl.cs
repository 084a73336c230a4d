/*
 * Sends promotion requests through a persistent instance. Send_Promotion and Send_ClickPromotion
 * build a JsonData body carrying the OS and this game's id and post it to mainPath plus a script
 * name with a 1.5 s timeout. SendGetPromotionTexture fetches a texture from a full path with a 3 s
 * timeout. Each request creates a fresh NetworkLib object, and if creation returns null the error
 * delegate is called at once. Results come back only through the delegates.
 */
using UnityEngine;
using LitJson;
using System.Security.Cryptography;


public class ServiceControl : MonoBehaviour
{
    private bool isInit = false;

    private static ServiceControl inst = null;
    private static System.Object lockObj = new System.Object();

    private string mainPath = "http://ad.promo-server.example/";

    /// <summary>
    /// Sent as GAME_ID or SHOW_GAME_ID. Click reports pair it with the clicked game's id.
    /// </summary>
    private int gameId = 1;

    public static void Send_Promotion(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null)
    {
        JsonData properties = new JsonData();
        properties["UID"] = uid;
        properties["OS"] = NetworkLib.GetOS();
        properties["GAME_ID"] = Inst.gameId;

        Inst.Send("promotion.php", properties, resultDelegate, errorDelegate);
    }

    public static void Send_ClickPromotion(string clickGameId, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null)
    {
        JsonData properties = new JsonData();
        properties["OS"] = NetworkLib.GetOS();
        properties["SHOW_GAME_ID"] = Inst.gameId;
        properties["CLICK_GAME_ID"] = clickGameId;

        Inst.Send("clickpromotion.php", properties, resultDelegate, errorDelegate);
    }


    public static void SendGetPromotionTexture(string path, NetworkLib.ResultDelegateTexture resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null)
    {
        Inst.Send(path, resultDelegate, errorDelegate);
    }




    /// <summary>
    /// Only sets the flag; no other setup happens here.
    /// </summary>
    private void InitData()
    {
        if(!isInit)
        {
            isInit = true;
        }
    }



    /// <summary>
    /// The JSON overload prefixes mainPath and creates its NetworkLib with no parent.
    /// </summary>
    void Send(string path, JsonData data, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null)
    {
        GameObject obj = PrefabControl.MakeNetworkLib(null);
        if (obj != null)
        {
            NetworkLib net = obj.GetComponent<NetworkLib>();
            net.SetTimeOut(1.5f);
            net.Send(mainPath + path, data, resultDelegate, errorDelegate);
        }
        else
        {
            DestroyObject(obj);
            if (errorDelegate != null) errorDelegate();
        }
    }

    /// <summary>
    /// The texture overload uses path unchanged and parents its NetworkLib under this object's
    /// transform.
    /// </summary>
    void Send(string path, NetworkLib.ResultDelegateTexture resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null)
    {
        GameObject obj = PrefabControl.MakeNetworkLib(transform);
        if (obj != null)
        {
            NetworkLib net = obj.GetComponent<NetworkLib>();
            net.SetTimeOut(3.0f);
            net.Send(path, resultDelegate, errorDelegate);
        }
        else
        {
            DestroyObject(obj);
            if (errorDelegate != null) errorDelegate();
        }
    }

    private static ServiceControl Inst
    {
        get
        {
            if (inst == null)
            {
                lock (lockObj)
                {
                    if (inst == null)
                    {
                        inst = Factory.MakeServiceControlDontDestroy();
                        // inst is already assigned at this point, so this Inst access returns it
                        // without entering the lock again.
                        Inst.InitData();
                    }
                }
            }
            return inst;
        }
    }
}
