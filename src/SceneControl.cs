/*
 * Static facade over one persistent SceneControl instance that runs fade transitions. EnterScene
 * records the scene object and removes a fade-out overlay after 0.5 s. LoadScene shows a fade-in,
 * waits 0.5 s, clears currentScene and assets, then loads the scene by name. ReenterScene reloads
 * using the recorded object's name, so EnterScene must have run in the current scene or
 * currentScene is null.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneControl : MonoBehaviour
{
    private static SceneControl inst = null;
    private static System.Object lockObj = new System.Object();

    private GameObject currentScene;

    public static void EnterScene(GameObject scene, Transform tr)
    {
        Inst.currentScene = scene;
        Inst.StartCoroutine(RemoveObj(PrefabControl.MakeFadeOut(tr), 0.5f));
    }

    public static void ReenterScene(Transform tr)
    {
        LoadScene(tr, Inst.currentScene.name);
    }

    public static void MoveMainScene(Transform tr)
    {
        LoadScene(tr, "Main");
    }

    public static void MoveGameScene(Transform tr)
    {
        LoadScene(tr, "Game");
    }

    public static void MoveRankScene(Transform tr)
    {
        LoadScene(tr, "Rank");
    }

    public static GameObject GetScene()
    {
        return Inst.currentScene;
    }



    static IEnumerator RemoveObj(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        PrefabControl.RemoveObject(obj);
    }

    static void LoadScene(Transform tr, string sceneName)
    {
        PrefabControl.MakeFadeIn(tr);
        Inst.StartCoroutine(LoadSceneCoroutine(sceneName, 0.5f));
    }

    static IEnumerator LoadSceneCoroutine(string sceneName, float time)
    {
        yield return new WaitForSeconds(time);
        // The recorded object belongs to the scene being unloaded, so it is cleared before the
        // load.
        Inst.currentScene = null;
        PrefabControl.ClearAssets();
        SceneManager.LoadScene(sceneName);
    }

    private static SceneControl Inst
    {
        get
        {
            // This is double-checked locking. The first access also sets a fullscreen portrait
            // resolution with width = height * 3 / 5, so a height of 1920 gives a width of 1152.
            if (inst == null)
            {
                lock (lockObj)
                {
                    if(inst == null)
                    {
                        inst = Factory.MakeSceneControlDontDestroy();
                        Screen.SetResolution(Screen.height * 3 / 5, Screen.height, true);
                    }
                }
            }
            return inst;
        }
    }
}
