/*
 * Downloads a remote document into a uniquely named temporary file, reporting progress through a
 * BackgroundWorker, then hands that file to a LocalFileXmlSourceStream, which builds the line
 * index. Every reading, searching, saving and sizing call is forwarded to that local stream, so
 * DownloadAndPrepair has to finish without cancellation before any of them is used. When the
 * server answers with an error status, the error message is written above the saved body. Close
 * removes the temporary file.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;

namespace LargeXMLviewer
{
    class HttpXmlSourceStream: XmlSourceStream
    {
        private string Url;
        private string LocalFilePath;

        /// <summary>
        /// Set only at the end of a DownloadAndPrepair that was not cancelled; until then it is
        /// null.
        /// </summary>
        private LocalFileXmlSourceStream LocalSourceStream;
       
        public HttpXmlSourceStream(string url)
        {
           
            Url = url;
            // A new GUID per instance keeps the temporary files of several open documents apart,
            // giving a name like <temp folder><settings name>-<guid>.txt.
            LocalFilePath = System.IO.Path.GetTempPath() + ((App)Application.Current).MySettings.AppSeoName + "-" + System.Guid.NewGuid().ToString() + ".txt";
        }

        internal override void DownloadAndPrepair(BackgroundWorker worker)
        {
            Uri uri = new Uri(Url);
            WebRequest request = WebRequest.Create(uri);
            // A null Proxy sends the request directly rather than through the system proxy.
            request.Proxy = null;

            if (uri.UserInfo.Length > 0)
            {
                // The pattern splits the user info at its first colon, because the first group
                // cannot hold one: "user:pa:ss" gives user "user" and password "pa:ss".
                request.Credentials = new NetworkCredential(Regex.Replace(uri.UserInfo, @"^([^:]*):(.*)?$", "$1"), Regex.Replace(uri.UserInfo, @"^([^:]*):(.*)?$", "$2"));
            }

            WebResponse response = null;
            WebException responseEx = null;

            try
            {
                try
                { 
                    response = request.GetResponse();
                }
                catch (WebException e)
                {
                    // An HTTP error status can still carry a body, and that body is shown instead
                    // of failing. Only when there is no response at all is the error thrown
                    // below.
                    response = e.Response;
                    responseEx = e;
                                    
                }
                // The window shows the error and closes; no temp file or local stream is made.
                if (response == null) throw responseEx;

                using (Stream remoteStream = response.GetResponseStream())
                using (StreamWriter destFile = new StreamWriter(File.Create(LocalFilePath)))
                {
                    long position = 0;
                    int actualProgress = 0;
                    double actualMBytesReaded = 0;

                    // The message and its two line breaks are added to position, so the progress
                    // figures include the text written ahead of the body.
                    if (responseEx != null)// chybove hlaseni
                    {
                        position += Encoding.Default.GetByteCount(responseEx.Message) + Environment.NewLine.Length + Environment.NewLine.Length;
                        destFile.WriteLine(responseEx.Message);
                        destFile.WriteLine("");
                    }
                    

                    using (StreamReader reader = new StreamReader(remoteStream))
                    {
                        while (!reader.EndOfStream)
                        {
                            if (worker.CancellationPending) break;

                            string line = reader.ReadLine();
                            // ReadLine drops the line break, so the platform newline length is
                            // added back for each line to keep the byte total used for progress.
                            position += reader.CurrentEncoding.GetByteCount(line) + Environment.NewLine.Length;
                            destFile.WriteLine(line);

                            int progress = 0;
                            if (response.ContentLength > 0)
                            {
                                // Example: 3,145,728 bytes written of a 10,485,760-byte body gives
                                // progress 30 and the message "3 MB / 10 MB".
                                progress = (int)Math.Round(100f * position / response.ContentLength);
                            }
                            else
                            {
                                // A missing or non-positive content length leaves no total to
                                // divide by, so progress is fixed at 50.
                                progress = 50;
                            }

                            // Rounded to whole megabytes, so 1.6 MB shows as 2.
                            double currentMBytesReaded = Math.Round((position / (1024f * 1024f)), 0);

                            // Progress is reported only when the percent or the whole-MB figure
                            // changes, so the UI is not sent one message per line.
                            if (actualProgress != progress || currentMBytesReaded != actualMBytesReaded)
                            {
                                

                                string msg = currentMBytesReaded + " MB";
                                if (response.ContentLength > 0)
                                {
                                    msg += " / " + Math.Round((response.ContentLength / (1024f * 1024f)), 0) + " MB";
                                }                            

                                worker.ReportProgress(progress, msg);

                                actualProgress = progress;
                                actualMBytesReaded = currentMBytesReaded;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Closing in finally releases the connection even when copying throws.
                if (response != null) response.Close();
            }

            // A cancelled download stops here and leaves LocalSourceStream null; the partial
            // temporary file stays until Close deletes it.
            if (worker.CancellationPending) return;

            // The same worker reports the indexing pass, so its progress starts again from 0.
            LocalSourceStream = new LocalFileXmlSourceStream(LocalFilePath);
            LocalSourceStream.DownloadAndPrepair(worker);
        }

        /// <summary>
        /// Only the temporary file is removed; the local stream keeps no open handle between calls.
        /// </summary>
        internal override void Close()
        {
            File.Delete(LocalFilePath);
        }

        /// <summary>
        /// From here on every member forwards to LocalSourceStream and its line index.
        /// </summary>
        internal override string[] GetLinesFromPosition(int lineNumber, int actualVisibleLinesCount)
        {
            return LocalSourceStream.GetLinesFromPosition(lineNumber, actualVisibleLinesCount);
        }

        internal override int GetLinesCount()
        {
            return LocalSourceStream.GetLinesCount();
        }

        internal override int FindNextTerm(int firstLineNumber, string searchTerm, bool isRegExpSearch)
        {
            return LocalSourceStream.FindNextTerm(firstLineNumber, searchTerm, isRegExpSearch);
        }

        internal override Stream GetDataStream()
        {
            return LocalSourceStream.GetDataStream();
        }

        internal override int GetOccurenceFound(string searchTerm, SearchOccurrencesWorker worker)
        {
            return LocalSourceStream.GetOccurenceFound(searchTerm, worker);
        }

        internal override void SaveCopyToFile(string destFilePath)
        {
            LocalSourceStream.SaveCopyToFile(destFilePath);
        }

        internal override long GetDataSize()
        {
            return LocalSourceStream.GetDataSize();
        }
    } 
}
