/*
 * Colors parts of an already built paragraph: tag names dark red and bold, text between tags
 * green, and search hits white on blue. Each pass runs a regex over the text of every Run in the
 * paragraph and styles only the first match in each Run, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Windows;

namespace LargeXMLviewer
{
    class SyntaxHighlighter
    {
        internal void Apply(Paragraph content)
        {
            Dictionary<DependencyProperty, object> properties = new Dictionary<DependencyProperty, object>();

            ///* Tagy */
            properties.Add(TextElement.ForegroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(172, 0, 0)));
            properties.Add(TextElement.FontWeightProperty, FontWeights.Bold);
            // A lookbehind on '<' and a lazy match up to whitespace or '>', so "<item id='1'>"
            // marks "item" and "</item>" marks "/item".
            ApplyStyle(content, @"(?<=\<).*?(?=[\s\>])", properties);

            /* Obsah tagů */
            properties = new Dictionary<DependencyProperty, object>();
            properties.Add(TextElement.ForegroundProperty, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 128, 0)));
            // Marks text between a '>' and the next '<' within the same Run, such as "text" in
            // "<a>text</a>".
            ApplyStyle(content, @"(?<=\>).*?(?=\<)", properties);

            
        }

        internal void ApplySearch(Paragraph content, String searchTerm, bool isRegExpSearch)
        {
            Dictionary<DependencyProperty, object> properties = new Dictionary<DependencyProperty, object>();

            properties.Add(TextElement.ForegroundProperty, System.Windows.Media.Brushes.White);
            properties.Add(TextElement.BackgroundProperty, System.Windows.Media.Brushes.Blue);

            if (!isRegExpSearch)
            {
                // Escaping makes a plain term literal, so "a.b" matches a real dot and not any
                // character.
                searchTerm = Regex.Escape(searchTerm);
            }

            ApplyStyle(content, searchTerm, properties);


        }

        private void ApplyStyle(Paragraph paragraph, string search, Dictionary<DependencyProperty, object> properties)
        {
            for (int i = 0; i < paragraph.Inlines.Count; i++)
            {
                // The cast expects the paragraph to hold only Run elements.
                Run run = (Run)paragraph.Inlines.ElementAt(i);

                Match m = Regex.Match(run.Text, search, RegexOptions.IgnoreCase);

                if (m.Success)
                {
                    // Match offsets are character offsets into the Run's text and are turned into
                    // positions counted from its ContentStart.
                    TextRange tr = new TextRange(run.ContentStart.GetPositionAtOffset(m.Index), run.ContentStart.GetPositionAtOffset(m.Index + m.Length));

                    foreach (KeyValuePair<DependencyProperty, object> pair in properties)
                    {                        
                        tr.ApplyPropertyValue(pair.Key, pair.Value);
                    }
                }
            }
        }
    }
}
