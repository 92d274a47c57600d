/*
 * Defines the line-oriented contract the viewer uses for any source; DownloadAndPrepair has to run
 * before the line, search, copy or size members are called.
 */
using System.IO;
using System.ComponentModel;

namespace LargeXMLviewer
{
    abstract class XmlSourceStream
    {
        internal abstract void DownloadAndPrepair(BackgroundWorker worker);

        /// <summary>
        /// In the shown implementations line numbers start at zero.
        /// </summary>
        internal abstract string[] GetLinesFromPosition(int lineNumber, int ActualVisibleLinesCount);

        internal abstract int GetLinesCount();

        internal abstract void Close();

        internal abstract int FindNextTerm(int firstLineNumber, string searchTerm, bool isRegExpSearch);

        internal abstract Stream GetDataStream();

        internal abstract int GetOccurenceFound(string searchTerm, SearchOccurrencesWorker worker);

        internal abstract void SaveCopyToFile(string destFilePath);

        internal abstract long GetDataSize();

        
    }
}
