/*
 * Holds four strings describing the running program: its display name, version, the name used in
 * the installer file name and a folder-form name. All four are set together in the constructor and
 * can each be replaced later through public setters, with no checks on their values. The combined
 * name-and-version text is built on each read, so it always reflects the current values.
 */
using System;

namespace TorriNo
{
    public class AppSettings
    {
        private string applicationName, version, applicationNameInInstalatorFile, applicationNameAsFolder;

        public AppSettings(string applicationName, string applicationNameInInstalatorFile, string applicationNameAsFolder, string version)
        {
            this.ApplicationName = applicationName;
            this.ApplicationNameInInstalatorFile = applicationNameInInstalatorFile;
            this.ApplicationNameAsFolder = applicationNameAsFolder;
            this.Version = version;
        }

        /**
         * Povratna vrijednost: ime programa integralno sa verzijom,
         * u formatu "ime verzija"
         */
        public string ApplicationNameWithVersion 
        {
            get
            {
                // Joined with one space, e.g. name "App" and version "1.0" give "App 1.0"; a null
                // part becomes empty, leaving a stray space.
                return this.ApplicationName + " " + this.Version;
            }
        }
        
        public string ApplicationName
        {
            get
            {
                return applicationName;
            }
            set
            {
                this.applicationName = value;
            }
        }

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// UpdateManager puts this name into the installer file name it downloads.
        /// </summary>
        public string ApplicationNameInInstalatorFile
        {
            get
            {
                return applicationNameInInstalatorFile;
            }

            set
            {
                applicationNameInInstalatorFile = value;
            }
        }

        public string ApplicationNameAsFolder
        {
            get
            {
                return applicationNameAsFolder;
            }

            set
            {
                applicationNameAsFolder = value;
            }
        }
    }
}
