// Stand-in for UnityEngine.WWW (Unity engine, obsolete web request): there is no network here,
// so every request is done at once and reports the error "no network" with no data. The game's
// downloader that uses it is dead code.
namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url) { this.url = url; }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return "no network"; } }
        public string text { get { return ""; } }
        public byte[] bytes { get { return new byte[0]; } }
    }
}
