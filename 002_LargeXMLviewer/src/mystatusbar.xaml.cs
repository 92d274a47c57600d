/*
 * Shows status text and the progress of one BackgroundWorker at a time, optionally mirrored on a
 * taskbar item. A caller attaches the taskbar with SetTaskProgressBar, calls StartProgress with
 * its worker, reports through SetProgress and finishes with StopProgress. The progress bar, its
 * text and the cancel button are visible only between StartProgress and StopProgress, and the
 * cancel button appears only for workers that support cancellation.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Shell;
using System.Windows.Input;
using System.Diagnostics;
using LargeXMLviewer.Languages;

namespace LargeXMLviewer
{
    /// <summary>
    /// Interaction logic for myStatusBar.xaml
    /// </summary>
    public partial class myStatusBar : UserControl
    {
        // informace o taskBaru
        private TaskbarItemInfo cTaskBar = null;

        // informace o běžícím backgroundworkeru a jeho control statusbaru
        private BackgroundWorker cBackgroundWorker = null;

        public myStatusBar()
        {
            InitializeComponent();

            // nastavení viditelnosti objektů
            cProgressBar.Visibility = System.Windows.Visibility.Hidden;
            cProgressBarText.Visibility = System.Windows.Visibility.Hidden;
            cButtonCancel.Visibility = System.Windows.Visibility.Hidden;

            // nastavení hodnot
            cStatus.Content = "";
            // The 0–100 range matches the percents passed to SetProgress.
            cProgressBar.Minimum = 0;
            cProgressBar.Maximum = 100;
            cProgressBar.Value = 0;

            // nastavení textových popisků
            cButtonCancel.Content = LargeXMLviewer.Languages.translates.Cancel;
            cButtonDonate.Content = LargeXMLviewer.Languages.translates.DonateButton_Text;
            cButtonDonate.ToolTip = LargeXMLviewer.Languages.translates.DonateButton_Tooltip;

            // nastavení eventhandlerů
            cButtonCancel.Click += new RoutedEventHandler(cButtonCancel_Click);
        }

        public void SetTaskProgressBar(TaskbarItemInfo taskbar)
        {
            // Stored for later progress calls. Without it, only the bar in the window shows
            // progress.
            cTaskBar = taskbar;
        }

        public void SetStatusText(string text)
        {
            cStatus.Content = text;
        }

        /// <summary>
        /// The worker is kept so the cancel button can call CancelAsync on it.
        /// </summary>
        internal void StartProgress(BackgroundWorker worker)
        {
            cBackgroundWorker = worker;

            cProgressBar.Visibility = System.Windows.Visibility.Visible;
            cProgressBarText.Visibility = System.Windows.Visibility.Visible;
            // The cancel button is shown only if the worker accepts cancellation requests.
            if (cBackgroundWorker.WorkerSupportsCancellation)
                cButtonCancel.Visibility = System.Windows.Visibility.Visible;

            cProgressBarText.Content = "";

            if (cTaskBar != null)
            {
                cTaskBar.ProgressState = TaskbarItemProgressState.Normal;
                cTaskBar.ProgressValue = 0;
            }
        }

        internal void StopProgress()
        {
            cProgressBar.Visibility = System.Windows.Visibility.Hidden;
            cButtonCancel.Visibility = System.Windows.Visibility.Hidden;
            cProgressBarText.Visibility = System.Windows.Visibility.Hidden;
            if (cTaskBar != null)
            {
                cTaskBar.ProgressState = TaskbarItemProgressState.None;
                cTaskBar.ProgressValue = 0;
            }

            // Clearing the worker detaches the cancel button from the finished task until the next
            // StartProgress.
            cBackgroundWorker = null;
        }

        internal void SetProgress(int percents)
        {
            SetProgress(percents, "");
        }

        internal void SetProgress(int percents, string text)
        {
            cProgressBar.Value = percents;
            cProgressBarText.Content = text;

            // The taskbar expects a fraction from 0 to 1, so percents are divided by 100; for
            // example, 45 becomes 0.45.
            if (cTaskBar != null)
                cTaskBar.ProgressValue = ((double)percents) / 100;
        }

        private void cButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only requests cancellation, and the worker's own code has to check for
            // the request and stop.
            if (cBackgroundWorker.WorkerSupportsCancellation)
                cBackgroundWorker.CancelAsync();
        }

        private void cButtonDonate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the donation page through the shell with the system's default handler.
            Process.Start("http://www.vendor.example/donate/?application=LargeXMLViewer");
        }
    }
}
