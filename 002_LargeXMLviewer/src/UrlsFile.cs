/*
 * Keeps the addresses shown in a ListBox in step with a text file named urls.txt, one address per
 * line, whose full path comes from the application settings. Loading sends every non-blank line
 * through Add, which normalizes it and skips anything already listed, and returns counts of added
 * and skipped lines. Saving writes the ListBox items back as they stand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using LargeXMLviewer.Classes;
using System.Text.RegularExpressions;


namespace LargeXMLviewer
{
    class UrlsFile
    {
        private const string FileName = "urls.txt";

        private MyAppSettings appSettings;

        public UrlsFile(MyAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }


        internal void LoadToListBox(ListBox cSeznamAdres)
        {
            string fileName = appSettings.GetFullPathNameForPrivateFile(FileName);
            LoadUrlsFromFile(cSeznamAdres, fileName);
        }

        internal ImportStats LoadUrlsFromFile(ListBox cSeznamAdres, string fileName)
        {
            ImportStats importStats = new ImportStats();
            
            string[] urls;

            if (File.Exists(fileName))
            {
                urls = File.ReadAllLines(fileName);
            }
            else
            {
                urls = new string[] { };
            }

            foreach (string url in urls)
            {
                string newUrl = url;
                // Blank and whitespace-only lines are skipped and counted in neither total.
                if (String.IsNullOrEmpty(url)) continue;
                if (url.Trim() == "") continue;

                if (Add(cSeznamAdres, ref newUrl))
                {
                    importStats.NewUrls++;
                }
                else
                {
                    importStats.OldUrls++;
                }
            }

            return importStats;
        }


        internal void SaveFromListBox(ListBox cSeznamAdres)
        {            
            SaveUrlsToFile(cSeznamAdres, appSettings.GetFullPathNameForPrivateFile(FileName));
        }

        internal void SaveUrlsToFile(ListBox cSeznamAdres, string fileName)
        {
            string[] val = new string[cSeznamAdres.Items.Count];
            // Items are copied as strings, which holds because Add inserts only strings.
            cSeznamAdres.Items.CopyTo(val, 0);
            File.WriteAllLines(fileName, val);
        }


        internal bool Add(ListBox cSeznamAdres, ref string newUrl)
        {
            newUrl = newUrl.Trim();
            newUrl = AddHttpIfNeeded(newUrl);
          

            // Pokud adresa je již v seznamu, tak ji nepřidáme
            foreach (string url in cSeznamAdres.Items)
            {
                if (isUrlsSame(url, newUrl))
                {
                    return false; 
                }
            }

           
            cSeznamAdres.Items.Add(newUrl);
            // A SortDescription with an empty property name sorts the items by their own value,
            // keeping the list in ascending order.
            cSeznamAdres.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("", ListSortDirection.Ascending));
            return true;
        }

     

        private string AddHttpIfNeeded(string newUrl)
        {
            if (isWindowsFile(newUrl))
            {
                return newUrl;
            }
            if (Regex.IsMatch(newUrl, "^http[s]?://", RegexOptions.IgnoreCase)) return newUrl;

            return "http://" + newUrl;
            
        }

        private bool isUrlsSame(string url1, string url2)
        {
            if (isWindowsFile(url1) && isWindowsFile(url2))
            {
                // Windows paths compare ignoring case, so "C:\A.xml" equals "c:\a.xml"; web
                // addresses have to match exactly.
                return (url1.ToLower() == url2.ToLower()); 
            }
            else
            {
                return (url1 == url2);
            }
        }

        private bool isWindowsFile(string url)
        {
            // Recognizes a drive path such as "C:\" or a UNC path that starts with two
            // backslashes.
            return Regex.IsMatch(url, @"^[\w]:\\") || Regex.IsMatch(url, @"^\\\\");
        }
    }

    /// <summary>
    /// NewUrls counts lines that were added; OldUrls counts lines already listed, including repeats
    /// within the same file.
    /// </summary>
    class ImportStats
    {
        public int NewUrls = 0;
        public int OldUrls = 0;
    }

}
