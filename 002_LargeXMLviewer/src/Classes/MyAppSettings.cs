using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace LargeXMLviewer.Classes
{
    public class MyAppSettings : TorriNo.AppSettings
    {
        public string Publisher = "Elroro&Dralavia";
        public string AppSeoName = "large-xml-viewer";

        /// <summary>
        /// inicializuej ciselniky
        /// </summary>
        public MyAppSettings() : 
            base("Large XML Viewer" // musi byt nastaveno 
                ,
                "LargeXMLviewer" // musi byt nastaveno 
                ,
                "Large XML Viewer" // musi byt nastaveno 
                ,
                "1.48" // musi byt nastaveno 
                ) 
        {
        }//MyAppSettings

        public object AppCopyRight
        {
            get
            {
                FileVersionInfo myFileVersionInfo = GetVersionInfo();
                return myFileVersionInfo.LegalCopyright + " " + Publisher;
            }
        }//Autor

        /// <summary>
        /// vrati verzi aplikace
        /// </summary>
        /// <returns></returns>
        private FileVersionInfo GetVersionInfo()
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(myAssembly.Location);
            return myFileVersionInfo;
        }//GetVersionInfo

        /// <summary>
        /// upravi velikost souboru na citelny retezec
        /// </summary>
        internal string NiceFileSize(long fileSize)
        {
            if (fileSize > 1024 * 1024)
            { 
                // Sizes over 1 MiB are shown as whole megabytes, so 1,572,864 bytes gives 1.5 and
                // Math.Round makes it "2 MB" under the default banker's rounding.
                return Math.Round((fileSize / 1024f / 1024f), 0)+" MB";
            }
            else if (fileSize > 1024)
            {
                // Exactly 1024 bytes is not greater than 1024, so it falls through to "1024 B".
                return Math.Round((fileSize / 1024f), 0) +" kB";
            }
            return fileSize + " B";
        }//NiceFileSize

        /// <summary>
        /// Vrati plnou cestu k nejakenu souboru uozenemu v application data + nazev firmy 
        /// a pokud takova cesta neexistuej, tak vytvori
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string GetFullPathNameForPrivateFile(string filename)
        {
            // The folder sits under the roaming ApplicationData path, then Publisher, then
            // ApplicationNameAsFolder, so changing Publisher moves where private files are stored.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Publisher, ApplicationNameAsFolder);
            if (!Directory.Exists(path))
            {
                // CreateDirectory builds every missing level of the path at once.
                Directory.CreateDirectory(path);
            }//if (!Directory.Exists(path))

            return Path.Combine(path, filename);
        }//GetFullPathNameForPrivateFile
    }
}
