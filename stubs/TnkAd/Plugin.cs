// Stand-in for the TNK ad SDK (TnkAd.Plugin): it only logs the start.
namespace TnkAd
{
    public class Plugin
    {
        public static readonly Plugin Instance = new Plugin();
        public void applicationStarted() { UnityEngine.Engine.Log("tnk application started"); }
    }
}
