/*
 * Tests the viewer's parts on temporary files: line indexing of a local file with LF endings, CRLF
 * endings and a byte order mark, term search, byte copying, XML validation, and the search history
 * file. It also covers registry-backed settings and file-size formatting. Finally it checks that
 * every translated string exists and fits the format arguments and file-dialog filters that the
 * windows build from it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using LargeXMLviewer;
using LargeXMLviewer.Classes;
using LargeXMLviewer.Languages;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ViewerTests
    {
        private static string tempFile(string content)
        {
            // GetTempFileName creates an empty file. WriteAllText then writes UTF-8 without a byte
            // order mark.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Indexes a file as the viewer window's load does.
        /// </summary>
        private static LocalFileXmlSourceStream load(string path)
        {
            LocalFileXmlSourceStream source = new LocalFileXmlSourceStream(path);
            // WorkerReportsProgress is set because ReportProgress on a worker without it throws
            // InvalidOperationException.
            source.DownloadAndPrepair(new BackgroundWorker { WorkerReportsProgress = true });
            return source;
        }

        /// <summary>
        /// Seven lines, indexed from 0: the declaration, a blank line, root, then a, b and c at 3,
        /// 4 and 5, and the root end tag at 6. The final newline adds no eighth line.
        /// </summary>
        private const string Document = "<?xml version=\"1.0\"?>\n\n<root>\n  <a>Hello</a>\n  <b>world</b>\n  <c>hello</c>\n</root>\n";

        [Fact]
        public void LocalFileIsIndexedByLine()
        {
            LocalFileXmlSourceStream lf = load(tempFile(Document));
            Assert.Equal(7, lf.GetLinesCount());
            // Asking for 5 lines from index 3 returns the four real lines without their line ends,
            // plus null for index 7, which is past the end.
            Assert.Equal(new[] { "  <a>Hello</a>", "  <b>world</b>", "  <c>hello</c>", "</root>", null }, lf.GetLinesFromPosition(3, 5));

            LocalFileXmlSourceStream crlf = load(tempFile(Document.Replace("\n", "\r\n")));
            Assert.Equal(7, crlf.GetLinesCount());
            // CRLF endings give the same count, and no line keeps its carriage return.
            Assert.Equal(new[] { "  <c>hello</c>", "</root>", null }, crlf.GetLinesFromPosition(5, 3));

            string withByteOrderMark = Path.GetTempFileName();
            File.WriteAllText(withByteOrderMark, Document, new UTF8Encoding(true));
            Assert.Equal(new[] { "  <a>Hello</a>" }, load(withByteOrderMark).GetLinesFromPosition(3, 1));
        }

        [Fact]
        public void FindNextTermFindsTheNextMatchingLine()
        {
            LocalFileXmlSourceStream source = load(tempFile(Document));
            Assert.Equal(3, source.FindNextTerm(0, "HELLO", false));
            Assert.Equal(5, source.FindNextTerm(4, "hello", false));
            Assert.Equal(4, source.FindNextTerm(0, "<B>W.RLD", true));
            Assert.Equal(-1, source.FindNextTerm(0, "w.rld", false));
        }

        [Fact]
        public void SaveCopyToFileCopiesTheBytes()
        {
            LocalFileXmlSourceStream source = load(tempFile(Document));
            string copy = Path.GetTempFileName();
            source.SaveCopyToFile(copy);
            // Document is all ASCII, so its character count equals its UTF-8 byte count, which
            // GetDataSize is compared to.
            Assert.Equal(Encoding.UTF8.GetBytes(Document), File.ReadAllBytes(copy));
            Assert.Equal(Document.Length, source.GetDataSize());
        }

        [Fact]
        public void XmlValidatorReturnsTheFirstError()
        {
            XmlValidator validator = new XmlValidator();
            // A well-formed stream gives null. A mismatched end tag gives the first error as an
            // XmlException.
            Assert.Null(validator.CheckValidity(new MemoryStream(Encoding.UTF8.GetBytes(Document))));
            Assert.IsType<XmlException>(validator.CheckValidity(new MemoryStream(Encoding.UTF8.GetBytes("<root><a></root>"))));
        }

        [Fact]
        public void SearchHistoryKeepsTwentyNewestFirst()
        {
            string path = Path.GetTempFileName();
            SearchHistory history = new SearchHistory(path);
            // After 25 terms, adding term20 again moves it to the front instead of duplicating it.
            // The file then holds term20, term24 to term21, and term19 to term5, which is 20
            // entries.
            for (int i = 0; i < 25; i++)
            {
                history.Add("term" + i);
            }
            history.Add("term20");
            string[] saved = File.ReadAllLines(path);
            Assert.Equal(20, saved.Length);
            Assert.Equal(new[] { "term20", "term24", "term23" }, saved.Take(3));
            Assert.Equal("term5", saved.Last());

            // A new instance reads the existing file and puts the new term first.
            new SearchHistory(path).Add("new");
            Assert.Equal(new[] { "new", "term20", "term24" }, File.ReadAllLines(path).Take(3));
        }

        [Fact]
        public void ViewerSettingsHaveDefaultsAndKeepValues()
        {
            string name = "Tests " + Guid.NewGuid();
            try
            {
                // The defaults hold before anything is stored: SearchRegExp false and
                // ValidateOnStart true. A second instance reads back the stored values.
                RegistryStorage registry = new RegistryStorage(name);
                Assert.False(registry.SearchRegExp);
                Assert.True(registry.ValidateOnStart);
                registry.SearchRegExp = true;
                registry.ValidateOnStart = false;
                registry = new RegistryStorage(name);
                Assert.True(registry.SearchRegExp);
                Assert.False(registry.ValidateOnStart);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree("Software\\Dralavia\\" + name, false);
            }
        }

        [Fact]
        public void NiceFileSizeChoosesTheUnit()
        {
            MyAppSettings settings = new MyAppSettings();
            // 1024 bytes still shows in B and 2048 shows as 2 kB, so the unit changes between
            // those sizes, and the units are powers of 1024.
            Assert.Equal("1024 B", settings.NiceFileSize(1024));
            Assert.Equal("2 kB", settings.NiceFileSize(2048));
            Assert.Equal("3 MB", settings.NiceFileSize(3 * 1024 * 1024));
        }

        [Fact]
        public void TranslatesHoldWhatTheWindowsFormat()
        {
            // Every static, non-public string property of translates must resolve to a value.
            foreach (PropertyInfo property in typeof(translates).GetProperties(BindingFlags.Static | BindingFlags.NonPublic).Where(p => p.PropertyType == typeof(string)))
            {
                Assert.NotNull(property.GetValue(null));
            }

            string imported = String.Format(translates.ByloNaimportovano, 7, 3);
            Assert.Contains("7", imported);
            Assert.Contains("3", imported);
            string info = String.Format(translates.MB_řádků, "5 kB", 1234);
            Assert.Contains("5 kB", info);
            Assert.Contains("1234", info);
            Assert.Contains("Large XML Viewer", String.Format(translates.O_aplikaci, new MyAppSettings().ApplicationName));
            // This text takes no format arguments, so it must hold no brace.
            Assert.DoesNotContain("{", translates.Chyba_v_XML);

            string[] filters =
            {
                translates.XML_dokumenty + "|*.xml|" + translates.Textové_soubory + "|*.txt",
                translates.Textové_soubory + "|*.txt|" + translates.Všechny_soubory + "|*.*",
                translates.Textové_soubory + "|*.xml;*.txt|" + translates.Všechny_soubory + "|*.*"
            };
            foreach (string filter in filters)
            {
                // A dialog filter is description and pattern pairs separated by '|'. Four parts
                // mean two pairs, which holds only if no translated description contains '|'.
                string[] parts = filter.Split('|');
                Assert.Equal(4, parts.Length);
                Assert.Matches(@"^\*\.[*\w;.]+$", parts[1]);
                Assert.Matches(@"^\*\.[*\w;.]+$", parts[3]);
            }
        }
    }
}
