/*
 * Thin wrapper that fetches a URL's body as text, decoded as UTF-8.
 */
using System.Net;
using System.Text;

namespace TorriNo
{
    class Downloader
    {
        private WebClient client;

        public Downloader()
        {
            client = new WebClient();
            // A null proxy means requests go out directly, with no proxy.
            client.Proxy = null;
            client.Encoding = System.Text.Encoding.UTF8;
        }

        public string DownloadString(string url)
        {
            return client.DownloadString(url);
        }
    }
}
