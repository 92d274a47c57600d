/*
 * Makes a local file readable by line number without loading it whole. DownloadAndPrepair reads
 * the file once and records the byte offset where each line starts, and later reads seek straight
 * to one of those offsets through openFileAtLine. Offsets come from UTF-8 byte counts plus one
 * line-break length detected near the start of the file, so the index assumes a single line-break
 * style throughout. Each call opens its own read-only stream, so no handle is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace LargeXMLviewer
{
    class LocalFileXmlSourceStream: XmlSourceStream
    {

        private string FilePath;

        private int LinesCount;
        /// <summary>
        /// LinesToBytes[n] is the byte offset where zero-based line n starts; it is null until
        /// DownloadAndPrepair has run.
        /// </summary>
        private long[] LinesToBytes;

        public LocalFileXmlSourceStream(string filePath)
        {
            FilePath = filePath;
        }

        internal override void DownloadAndPrepair(BackgroundWorker worker)
        {
            LinesCount = 0;

            long position = 0;
            List<long> linesToBytes = new List<long>();
            int actualProgress = 0;
            double actualMBytesReaded = 0;

            FileInfo fileInfo = new FileInfo(FilePath);

            // Detected before indexing because ReadLine drops line breaks and their byte length
            // has to be added back to each offset.
            int endOfLineCharCount = detectEndOfLineCharCount();
            using (Stream dataStream = GetDataStream())
            {
                // UTF8Encoding(false) is only the fallback; the reader still switches to the
                // encoding named by any byte order mark it finds.
                using (StreamReader reader = new StreamReader(dataStream, new UTF8Encoding(false)))
                {
                    // The reader skips a byte order mark, so the first line starts after it.
                    reader.Peek();
                    // With a UTF-8 byte order mark the first offset is 3; without one the fallback
                    // encoding has no preamble, so it is 0.
                    position = reader.CurrentEncoding.GetPreamble().Length;
                    while (!reader.EndOfStream)
                    {                        
                        if (worker.CancellationPending) break;

                        // The offset is stored before the line is read, so entry n is where line n
                        // begins.
                        linesToBytes.Add(position);
                        string line = reader.ReadLine();
                        // Example: "<a>" followed by CRLF adds 3 + 2, so the next line starts at
                        // 5, or at 8 after a UTF-8 mark.
                        position += reader.CurrentEncoding.GetByteCount(line) + endOfLineCharCount;

                        LinesCount++;

                        int progress = 0;
                        if (fileInfo.Length > 0)
                        {
                            // Example: having indexed 5 MB of a 20 MB file gives 25.
                            progress = (int)Math.Round(100f * position / fileInfo.Length);
                        }
                        else
                        {
                            progress = 50;
                        }


                        double currentMBytesReaded = Math.Round((position / (1024f * 1024f)), 0);

                        // Reports only when the percent or the whole-MB figure changes, so the UI
                        // is not sent one message per line.
                        if (actualProgress != progress || currentMBytesReaded != actualMBytesReaded)
                        {
                             

                            string msg = currentMBytesReaded + " MB";
                            if (fileInfo.Length > 0)
                            {
                                msg += " / " + Math.Round((fileInfo.Length / (1024f * 1024f)), 0) + " MB";
                            }                            

                            worker.ReportProgress(progress, msg);

                            actualProgress = progress;
                            actualMBytesReaded = currentMBytesReaded;
                        }
                    }
                }
            }

            // After a cancel the array, like LinesCount, holds only the lines indexed so far.
            LinesToBytes = new long[linesToBytes.Count];
            linesToBytes.CopyTo(LinesToBytes);
        }

        /// <summary>
        /// Returns the length of the first line break in the first 10000 bytes, 2 for "\r\n" and 1
        /// for "\n" or "\r". Falls back to the platform newline length when there is none.
        /// </summary>
        private int detectEndOfLineCharCount()
        {
            using (Stream dataStream = GetDataStream())
            {
                byte[] buffer = new byte[10000];
                int readed = dataStream.Read(buffer, 0, buffer.Length);

                string parte = Encoding.Default.GetString(buffer, 0, readed);

                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(parte, "\r\n|\r|\n");
                if (!match.Success) return Environment.NewLine.Length;

                return match.Groups[0].Value.Length;
            }
        }

        internal override int GetLinesCount()
        {
            return LinesCount;
        }

        /// <summary>
        /// Reads up to linesCount lines starting at startLineNumber; slots past the end of the file
        /// stay null, so the array length is always linesCount.
        /// </summary>
        internal override string[] GetLinesFromPosition(int startLineNumber, int linesCount)
        {
            StreamReader sourceStreamReader = openFileAtLine(startLineNumber);

            string[] lines = new string[linesCount];
            for (int i = 0; i < linesCount && !sourceStreamReader.EndOfStream; i++)
            {
                lines[i] = sourceStreamReader.ReadLine();
            }
            sourceStreamReader.Close();

            return lines;

        }

        /// <summary>
        /// Returns the zero-based number of the first line at or after startLineNumber that
        /// matches, ignoring case in both modes, or -1. Example: starting at 10 with the hit on the
        /// third line read returns 12.
        /// </summary>
        internal override int FindNextTerm(int startLineNumber, string term, bool isRegExpSearch)
        {
            string lowerTerm = term.ToLower();
            using (StreamReader sourceStreamReader = openFileAtLine(startLineNumber))
            {
                int currentLine = startLineNumber;

                while (!sourceStreamReader.EndOfStream)
                {
                    string line = sourceStreamReader.ReadLine();

                    if ((isRegExpSearch && System.Text.RegularExpressions.Regex.IsMatch(line, term, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        ||
                        (!isRegExpSearch && line.ToLower().IndexOf(lowerTerm) >= 0)
                        )
                    {
                        return currentLine;
                    }
                    currentLine++;
                }
            }

            return -1;
        }

        /// <summary>
        /// Counts matching lines rather than matches, so a line holding the term twice adds 1; only
        /// a plain-text search that ignores case is done here.
        /// </summary>
        internal override int GetOccurenceFound(string term, SearchOccurrencesWorker worker)
        {
            term = term.ToLower();

            StreamReader sourceStreamReader = openFileAtLine(0);

            int count = 0;
            int currentLine = 0;
            int actualProgress = 0;
            while (!sourceStreamReader.EndOfStream)
            {
                currentLine++;
                string line = sourceStreamReader.ReadLine();
                if (line.ToLower().IndexOf(term) >= 0)
                {
                    count++;
                }


                // Progress is lines read over the indexed LinesCount, so 250 of 1000 gives 25.
                int currentProgress = (int)Math.Round(100f * currentLine / LinesCount);
                if (currentProgress != actualProgress)
                {
                    worker.ReportProgress(currentProgress);
                    actualProgress = currentProgress;
                }

                // A cancel returns the count so far, and the worker then marks its result as
                // cancelled.
                if (worker.CancellationPending) break;
            }

            sourceStreamReader.Close();
            return count;
        }

        /// <summary>
        /// Each call opens a new read-only handle that the caller must dispose; FileShare.Read
        /// admits other readers but blocks writers while it is open.
        /// </summary>
        internal override Stream GetDataStream()
        {
            return File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Nothing to release, since streams are opened and closed within each call.
        /// </summary>
        internal override void Close()
        {

        } 

        /// <summary>
        /// The caller owns the returned reader and must close it. A line number at or past the
        /// index length seeks to the end, so the reader is at end of stream at once:
        /// GetLinesFromPosition then returns all nulls and FindNextTerm returns -1.
        /// </summary>
        private StreamReader openFileAtLine(int startLineNumber)
        {
            Stream sourceStream = GetDataStream();
            if (LinesToBytes.Length > startLineNumber)
            {
                sourceStream.Seek(LinesToBytes[startLineNumber], SeekOrigin.Begin);
            }
            else
            {
                sourceStream.Seek(0, SeekOrigin.End);
            }
            return new StreamReader(sourceStream);            
        }

        /// <summary>
        /// Copies raw bytes, so the copy keeps the source encoding and line breaks. The source is
        /// opened first, so on Windows a destination that is the source file itself fails to open
        /// instead of being emptied.
        /// </summary>
        internal override void SaveCopyToFile(string destFilePath)
        {
            using (Stream sourceStream = GetDataStream())
            using (Stream destStream = File.Create(destFilePath))
            {
                sourceStream.CopyTo(destStream);
            }
        }

        /// <summary>
        /// Read from the file system on every call rather than taken from the index.
        /// </summary>
        internal override long GetDataSize()
        {
            FileInfo fileInfo = new FileInfo(FilePath);
            return fileInfo.Length;
        }
    } 
}
