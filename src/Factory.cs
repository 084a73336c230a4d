/*
 * Makes the game's long-lived control objects and loads its prefabs and sprites from Resources.
 * Each control's Inst getter calls one of the MakeXDontDestroy methods the first time it is
 * needed, so the object lives across scene loads. MakePrefab and CreateSprite load assets by paths
 * relative to the Prefabs/ and Image/ folders, and RemovePrefab and ClearAssets undo that work.
 */
using UnityEngine;

/// <summary>
/// Makes the persistent singletons (one GameObject each, named after its class and kept across
/// scenes) and the prefabs that Resources holds under Prefabs/.
/// </summary>
public class Factory
{
	private static string prefabPath = "Prefabs/";
	private static string imagePath = "Image/";

	public static DataControl MakeDataControlDontDestroy()			{ return MakeDontDestroy<DataControl>(); }
	public static NetworkControl MakeNetworkControlDontDestroy()	{ return MakeDontDestroy<NetworkControl>(); }
	public static ServiceControl MakeServiceControlDontDestroy()	{ return MakeDontDestroy<ServiceControl>(); }
	public static SceneControl MakeSceneControlDontDestroy()		{ return MakeDontDestroy<SceneControl>(); }
	public static BgmControl MakeBgmControlDontDestroy()			{ return MakeDontDestroy<BgmControl>(); }
	public static SfxControl MakeSfxControlDontDestroy()			{ return MakeDontDestroy<SfxControl>(); }
	public static TapjoyControl MakeTapjoyControlDontDestroy()		{ return MakeDontDestroy<TapjoyControl>(); }
	public static PluginsControl MakePluginsControlDontDestroy()	{ return MakeDontDestroy<PluginsControl>(); }
	public static AdControl MakeAdControlDontDestroy()				{ return MakeDontDestroy<AdControl>(); }
	public static FacebookControl MakeFacebookControlDontDestroy()	{ return MakeDontDestroy<FacebookControl>(); }
	public static IapControl MakeIapControlDontDestroy()			{ return MakeDontDestroy<IapControl>(); }

	/// <summary>
	/// Each call builds a new GameObject and does not look for an existing one, so only the
	/// callers' null checks keep each control to one instance.
	/// </summary>
	private static T MakeDontDestroy<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		Object.DontDestroyOnLoad(go);
		return go.AddComponent<T>();
	}

	public static GameObject MakePrefab(Transform parent, string path)
	{
		// Resources.Load gives null for a path that does not exist, and Instantiate then throws,
		// so a wrong path fails here.
		GameObject go = Object.Instantiate(Resources.Load<GameObject>(prefabPath + path));
		// Passing false keeps the prefab's local position, rotation and scale under the new parent
		// instead of its world placement, which is what UI prefabs laid out in a parent need.
		go.transform.SetParent(parent, false);
		return go;
	}

	public static void RemovePrefab(GameObject obj)
	{
		Object.Destroy(obj);
	}

	public static void RemovePrefab(GameObject obj, float time)
	{
		Object.Destroy(obj, time);
	}

	public static void ClearAssets()
	{
		// The unload runs asynchronously, and the returned operation is dropped, so the memory is
		// not yet freed when this returns.
		Resources.UnloadUnusedAssets();
	}

	public static Sprite CreateSprite(string path)
	{
		return Resources.Load<Sprite>(imagePath + path);
	}
}
