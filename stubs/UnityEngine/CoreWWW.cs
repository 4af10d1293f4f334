// Stand-in for Unity's WWW (UnityEngine): there is no network, so every request is done at once with an error.
namespace UnityEngine
{
    public class WWW : YieldInstruction
    {
        public WWW(string url) => Debug.Log("[WWW] " + url + ": no network");

        public string error => "Cannot connect to destination host (no network in this player)";
        public string text => string.Empty;
    }
}
