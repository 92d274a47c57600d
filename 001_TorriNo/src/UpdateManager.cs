/*
 * Decides whether an update exists by comparing the first word of a remote version.txt with the
 * given version, and builds the installer URL from the same base address.
 */
using System;
using System.Text.RegularExpressions;

namespace TorriNo
{
    /*
     * Ova klasa se koristi za odlučivanje da li je potrebno updajtati verziju.
    */
    public class UpdateManager
    {
        private Downloader downloader;
        private string downloadBaseUrl;
        private AppSettings appSettings;

        public UpdateManager(AppSettings appSettings, string downloadBaseUrl)
        {
            this.appSettings = appSettings;
            this.downloader = new Downloader();
            // Leaves exactly one trailing slash: "base/app//" becomes "base/app/".
            this.downloadBaseUrl = downloadBaseUrl.TrimEnd('/') + "/";
        }

        public bool IsNewVersion(string actualVersion)
        {
            var latestVersionUrl = downloadBaseUrl + "version.txt";
            var latestVersion = downloader.DownloadString(latestVersionUrl);
            // Keeps only the first run of non-space characters, e.g. "1.2.0 beta\n" gives "1.2.0".
            latestVersion = Regex.Replace(latestVersion, @"^(\S+).*$", "$1", RegexOptions.Singleline);
            // Any difference counts as new, an older remote version included.
            return latestVersion != actualVersion;
        }

        public string InstallatorUrl
        {
            get
            {
                return downloadBaseUrl + "setup-" + appSettings.ApplicationNameInInstalatorFile + ".exe";
            }
        }
    }
}
