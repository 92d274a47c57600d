using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using LargeXMLviewer.Languages;

namespace LargeXMLviewer
{
    /// <summary>
    /// Background job that counts lines containing a term, drives the status bar progress and shows
    /// the count in a label.
    /// </summary>
    class SearchOccurrencesWorker : BackgroundWorker
    {
        private string textToSearch;
        private Label cOccurrences;
        private XmlSourceStream SourceStream;
        private myStatusBar cStatusBar;

        public SearchOccurrencesWorker(XmlSourceStream sourceStream, string textToSearch, Label cOccurrences, myStatusBar progressBar)
        {
            this.textToSearch = textToSearch;
            this.cOccurrences = cOccurrences;
            SourceStream = sourceStream;
            this.cStatusBar = progressBar;


            this.WorkerSupportsCancellation = true;
            this.WorkerReportsProgress = true;

            this.DoWork += new DoWorkEventHandler(SearchOccurrencesWorker_DoWork);
            this.ProgressChanged += new ProgressChangedEventHandler(SearchOccurrencesWorker_ProgressChanged);
            this.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SearchOccurrencesWorker_RunWorkerCompleted);
        }


        /// <summary>
        /// Hides the base method so the status bar is set up before the work starts. A call through
        /// a BackgroundWorker reference skips this setup.
        /// </summary>
        new public void RunWorkerAsync()
        {
            cStatusBar.SetStatusText(translates.Vyhledávám_všechny_výskyty + " ...");
            cStatusBar.StartProgress(this);

            base.RunWorkerAsync(textToSearch);

        }

        /// <summary>
        /// Runs on a pool thread, so it must not touch the label or the status bar.
        /// </summary>
        void SearchOccurrencesWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SearchOccurrencesWorker worker = (SearchOccurrencesWorker)sender;

            // Do not access the form's BackgroundWorker reference directly.
            // Instead, use the reference provided by the sender parameter.
            e.Result = SourceStream.GetOccurenceFound((string)e.Argument, worker);

            // If the operation was canceled by the user, 
            // set the DoWorkEventArgs.Cancel property to true.
            if (worker.CancellationPending)
            {
                // With Cancel set, RunWorkerCompleted sees Cancelled and never reads Result, which
                // would throw for a cancelled run.
                e.Cancel = true;
            }
        }


        private void SearchOccurrencesWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            cStatusBar.SetProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// Runs on the UI thread and shows a count such as "42x". The status bar is reset whether
        /// the run finished, failed or was cancelled; a failed run shows no count.
        /// </summary>
        private void SearchOccurrencesWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                cOccurrences.Content = e.Result + "x";
                cOccurrences.Visibility = Visibility.Visible;
            }

            cStatusBar.StopProgress();
            cStatusBar.SetStatusText("");
        }
    }
}
