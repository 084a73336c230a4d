/*
 * Static helpers that create named prefabs under a given parent through Factory and remove them
 * again. The game ads, point purchase and quit popups need a dimmed background. For these, an
 * overlay prefab is created first under the same parent and stored on the popup's component, so
 * the popup can remove it along with itself.
 */
using UnityEngine;

public class PrefabControl : MonoBehaviour {
    #region Etc 3
    public static GameObject MakeFadeIn(Transform parent) { //화면 페이드 in
        return Factory.MakePrefab(parent, "Etc/FadeIn");
    }

    public static GameObject MakeFadeOut(Transform parent) { //화면 페이드 out
        return Factory.MakePrefab(parent, "Etc/FadeOut");
    }

    public static GameObject MakeOverlay(Transform parent) { //오버레이(화면 흐림)
        return Factory.MakePrefab(parent, "Etc/Overlay");
    }
    #endregion

    #region Etc 5
    public static GameObject MakeJalterenGameAds(Transform parent) { //게임 홍보창
        // The overlay is made before the popup and assigned right after it is created, so the
        // component already holds it when its Start runs.
        GameObject overlay = MakeOverlay(parent);
        GameObject go = Factory.MakePrefab(parent, "Etc/JalterenGameAds");
        go.GetComponent<JalterenGameAds>().overlay = overlay;

        return go;
    }

    /// <summary>
    /// NetworkControl calls this once per request; the returned object sends one request and then
    /// destroys itself.
    /// </summary>
    public static GameObject MakeNetworkLib(Transform parent) { //네트워크
        return Factory.MakePrefab(parent, "Etc/NetworkLib");
    }
    #endregion
    
    #region Game
    public static GameObject MakeGameOver(Transform parent) { //게임오버
        return Factory.MakePrefab(parent, "Game/GameOver");
    }

    public static GameObject MakeConnectionError(Transform parent) { //인터넷연결
        // Unlike the other game prefabs, this path has no folder prefix.
        return Factory.MakePrefab(parent, "ConnectionError");
    }

    public static GameObject MakeBuyPoint(Transform parent) { //포인트구매
        GameObject overlay = MakeOverlay(parent);
        GameObject go = Factory.MakePrefab(parent, "Game/BuyPoint");
        go.GetComponent<BuyPoint>().overlay = overlay;

        return go;
    }

    public static GameObject MakeBubble(Transform parent) { //버블
        return Factory.MakePrefab(parent, "Game/Bubble");
    }

    public static GameObject MakeNoticeText(Transform parent) { //텍스트알림
        return Factory.MakePrefab(parent, "Game/NoticeText");
    }

    public static GameObject MakeNoticePoint(Transform parent) { //포인트알림
        return Factory.MakePrefab(parent, "Game/NoticePoint");
    }
    #endregion

    #region Main
    public static GameObject MakeGameQuit(Transform parent) { //종료
        GameObject overlay = MakeOverlay(parent);

        GameObject go = Factory.MakePrefab(parent, "Main/GameQuit");
        go.GetComponent<GameQuit>().overlay = overlay;
        return go;
    }
    #endregion

    #region NativeAd
    public static GameObject MakeNativeAd(Transform parent) { //네이티브광고
        return Factory.MakePrefab(parent, "Etc/NativeAd");
    }
    #endregion
    
    #region Rank
    public static GameObject MakeRankQuit(Transform parent) { //ranking quit
        return Factory.MakePrefab(parent, "Rank/RankQuit");
    }
    #endregion

    /// <summary>
    /// Removal is delegated to Factory; the overload with a time passes the delay through
    /// unchanged.
    /// </summary>
    public static void RemoveObject(GameObject obj) {
        Factory.RemovePrefab(obj);
    }

    public static void RemoveObject(GameObject obj, float time) {
        Factory.RemovePrefab(obj, time);
    }

    /// <summary>
    /// Forwards to Factory.ClearAssets; nothing here tracks which prefabs were made.
    /// </summary>
    public static void ClearAssets() {
        Factory.ClearAssets();
    }
}
