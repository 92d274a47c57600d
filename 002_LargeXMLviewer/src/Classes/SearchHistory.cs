/*
 * Keeps up to 20 search terms, newest first, loaded from a text file with one term per line and
 * rewritten in full after every Add.
 */
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LargeXMLviewer.Classes
{
    internal class SearchHistory
    {
        private string filePath;
        private List<string> terms = new List<string>();

        public SearchHistory(string filePath)
        {
            this.filePath = filePath;
            if (File.Exists(filePath))
            {
                terms = File.ReadAllLines(filePath).ToList();
            }
        }

        public void Add(string term)
        {
            // A repeated term is removed first, so it moves to the front instead of appearing
            // twice.
            if (terms.IndexOf(term) > -1)
            {
                terms.Remove(term);
            }
            terms.Insert(0, term);
            if (terms.Count > 20)
            {
                // For example, with 21 terms this removes 1 item at index 20, the oldest.
                terms.RemoveRange(20, terms.Count - 20);
            }
            save();
        }

        public void Fill(ItemCollection itemCollection)
        {
            itemCollection.Clear();
            foreach (string term in terms)
            {
                if (term == "") continue;
                itemCollection.Add(term);
            }
        }
        
        private void save()
        {
            File.WriteAllLines(filePath, terms.ToArray());
        }
    }
}
