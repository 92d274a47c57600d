/*
 * Runs the main window, which keeps a list of addresses in cSeznamAdres and opens each chosen
 * address in its own OknoProZobrazeniFeedu window. The list is filled through UrlsFile when the
 * window loads and written back when it closes. PridejAdresy also saves the list as soon as new
 * entries are added. Loading hands its follow-up work to one-shot DispatcherTimer ticks, so a
 * command-line address, the update check and the add dialog all run after the window is shown.
 * UpdateElements keeps the delete and view buttons enabled only while an item is selected.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32; // SaveFileDialog
using System.Collections.ObjectModel; // ObservableCollection<T>
using System.Xml.XPath;
using LargeXMLviewer.Languages;
using System.Resources;
using System.Xml.Serialization;
using System.Diagnostics;
using TorriNo;
using System.Windows.Documents;

namespace LargeXMLviewer
{
    /// <summary>
    /// Interaction logic for MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The running App instance, cast from App.Current. Its MySettings is passed to every
        /// UrlsFile and feed window created here.
        /// </summary>
        private App application;

        /// <summary>
        /// Created once in the constructor. Its InstallatorUrl is the target of the new-version
        /// link, and checkNewVersion calls IsNewVersion on it.
        /// </summary>
        private UpdateManager updateManager;

        public MainWindow()
        {
            InitializeComponent();
            // The current application object must be of type App, or this cast throws.
            application = (App)App.Current;
            updateManager = new UpdateManager(application.MySettings, "https://www.vendor.example/files/programy/large-xml-viewer/");

            // titulek musí obsahovat i verzi, v designeru to nejde
            // http://msdn.microsoft.com/en-us/library/system.windows.window.titleproperty.aspx 
            Title = application.MySettings.ApplicationNameWithVersion;

            // nastaveni popisku
            cSeznamAdresLabel.Content = LargeXMLviewer.Languages.translates.Seznam_URL_adres;
            cOtevriPridaniAdresy.Content = LargeXMLviewer.Languages.translates.Pridat_novou_URL;
            cSmazAdresu.Content = LargeXMLviewer.Languages.translates.Smazat_URL;
            cZobrazObsah.Content = LargeXMLviewer.Languages.translates.Nacti_a_zobraz;
            cExportUrls.ToolTip = LargeXMLviewer.Languages.translates.Exportovat_adresy_do_souboru;
            cImportUrls.ToolTip = LargeXMLviewer.Languages.translates.Importovat_adresy_ze_souboru;
            cOAplikaci.ToolTip = String.Format(LargeXMLviewer.Languages.translates.O_aplikaci, application.MySettings.ApplicationName);

            // The link text is replaced with bold translated text. cLink stays hidden until
            // checkNewVersion finds a newer version or fails to reach the server.
            cNewVersionLink.NavigateUri = new Uri(updateManager.InstallatorUrl);
            cNewVersionLink.Inlines.Clear();
            Bold b = new Bold();
            b.Inlines.Add(LargeXMLviewer.Languages.translates.Je_nova_verze);
            cNewVersionLink.Inlines.Add(b);

            cLink.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The list is cleared before UrlsFile fills it, so running this again never duplicates
        /// entries. UpdateElements runs afterwards so the buttons match the selection left after
        /// loading.
        /// </summary>
        private void cHlavniokno_Loaded(object sender, RoutedEventArgs e)
        {
            // vymazat aktuálně načtené adresy které jsou v seznamu
            cSeznamAdres.Items.Clear();

            // načíst adresy ze souboru a vložit je do seznamu cSeznamAdres
            UrlsFile ur = new UrlsFile(application.MySettings);
            ur.LoadToListBox(cSeznamAdres);

            // aktualizace elementů na formuláři (aktivace a deaktivace)
            UpdateElements();

            // fokus do seznamu aby bída šla ihned klávesou aktivovat
            cSeznamAdres.Focus();

            // zjistí se zda aplikace nebyla spuštěna s nějakým argumentem (URL adresou) a pokud ano, spustí se přímo dané Okno pro zobrazení feedu
            string[] args = Environment.GetCommandLineArgs();
            // This one-shot 100 ms timer delays the rest of the work until the Loaded handler has
            // returned, so dialogs and feed windows open over a main window that is already shown.
            DispatcherTimer aTimer;
            aTimer = new DispatcherTimer();
            aTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            aTimer.Tick += (sender2, e2) =>
                {
                    // Stopping the timer first makes the tick run only once.
                    aTimer.Stop();
                    // args[0] is the program path, so a length above one means an argument was
                    // passed. Only args[1] is opened, and in that case the update check and the
                    // empty-list add dialog are skipped.
                    if (args.Length > 1)
                    {
                        // otevřít okno s daným feedem
                        OknoProZobrazeniFeedu okno = new OknoProZobrazeniFeedu(application.MySettings);
                        okno.Show(args[1]);
                    }
            else
                    {
                        // kontrola nové verze
                        checkNewVersion();

                        // pokud je seznam adres prázdný otevřít okno pro přidání nové adresy
                        if (cSeznamAdres.Items.Count == 0)
                        {
                            // With no saved addresses, the user goes straight to the add dialog.
                            // This reuses the click handler and passes it the Loaded sender and
                            // arguments.
                            cOtevriPridaniAdresy_Click(sender, e);
                        }
                    }
                };
            aTimer.Start();
        }

        /// <summary>
        /// Schedules the version check on a second one-shot 100 ms tick, so the network call runs
        /// after the calling tick has finished.
        /// </summary>
        private void checkNewVersion()
        {
            DispatcherTimer newVersionTimer;
            newVersionTimer = new DispatcherTimer();
            newVersionTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            newVersionTimer.Tick += (sender2, e2) =>
            {/*tady kontrolovat verzi jestli je nová*/
                newVersionTimer.Stop();
                try
                {
                    // A newer version makes the link visible with the text set in the constructor.
                    if (updateManager.IsNewVersion(application.MySettings.Version)) 
                    {
                        cLink.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                catch (WebException)
                {
                    // If the server cannot be reached, the link text becomes a failure message,
                    // but the link is still shown and still points to InstallatorUrl. Exceptions
                    // other than WebException are not caught here.
                    cNewVersionLink.Inlines.Clear();
                    Bold b = new Bold();
                    b.Inlines.Add(LargeXMLviewer.Languages.translates.Neporadio_se_novou_verzi);
                    cNewVersionLink.Inlines.Add(b);
                    cLink.Visibility = System.Windows.Visibility.Visible;
                }
            };
            newVersionTimer.Start();
        }

        /// <summary>
        /// The list is saved on close. Deletions made in cSmazAdresu_Click reach the file only here
        /// or through a later save in PridejAdresy.
        /// </summary>
        private void cHlavniokno_Closed(object sender, EventArgs e)
        {
            // uložit aktuální seznam adres do XML souboru s adresami
            UrlsFile ur = new UrlsFile(application.MySettings);
            ur.SaveFromListBox(cSeznamAdres);
        }

        private void cOtevriPridaniAdresy_Click(object sender, RoutedEventArgs e)
        {
            PridaniUrlAddresyOkno okno = new PridaniUrlAddresyOkno(cSeznamAdres);
            okno.ShowDialog();

            // PridanaAdresa is trimmed, and a result that is empty after trimming adds nothing.
            string url = okno.PridanaAdresa.Trim();

            if (url != "")
                PridejAdresy(new string[] { url });
        }

        /// <summary>
        /// Adds each address through UrlsFile.Add, counting a true result as new and a false result
        /// as already present. These two counts decide whether the list is saved and whether a
        /// summary is shown.
        /// </summary>
        private void PridejAdresy(string[] urls)
        {
            int imported = 0;
            int oldFeeds = 0;
            string lastAddedFeed = "";

            UrlsFile ur = new UrlsFile(application.MySettings);

            foreach (string adresa in urls)
            {
                // Empty strings are skipped and counted in neither total.
                if (adresa == "")
                    continue;

                // This is set before the call and passed by ref. After the loop it holds the value
                // Add left for the last non-empty address, and that value is selected below. If
                // every entry was empty it stays "" and nothing is selected.
                lastAddedFeed = adresa;
                if (ur.Add(cSeznamAdres, ref lastAddedFeed))
                    imported++;
                else
                    oldFeeds++;
            }

            // The file is rewritten only when at least one address was new.
            if (imported > 0)
                ur.SaveFromListBox(cSeznamAdres);

            // A summary appears for a batch or for any duplicate. One new address gives imported 1
            // and oldFeeds 0, so no message is shown. One existing address gives 0 and 1, so a
            // message is shown. Two new addresses give 2 and 0, so a message is shown.
            if (imported + oldFeeds > 1 || oldFeeds > 0)
                MessageBox.Show(String.Format(LargeXMLviewer.Languages.translates.ByloNaimportovano, imported, oldFeeds), LargeXMLviewer.Languages.translates.Import, MessageBoxButton.OK, MessageBoxImage.Information);

            // do inputboxu a seznamu dát focus
            cSeznamAdres.Focus();

            // selectnout právě v seznamu přidanou adresu
            if (lastAddedFeed != "")
                cSeznamAdres.SelectedValue = lastAddedFeed;

            // aktualizace elementů na formuláři (aktivace a deaktivace)
            UpdateElements();
        }

        // funkce bude zpřístupňovat nebo zakazovat tlačítka v závilosti na vybrané položce
        private void UpdateElements()
        {
            // Both buttons act on the selection, so they are enabled exactly when SelectedIndex is
            // not -1.
            cSmazAdresu.IsEnabled = (this.cSeznamAdres.SelectedIndex == -1) ? false : true;
            cZobrazObsah.IsEnabled = (this.cSeznamAdres.SelectedIndex == -1) ? false : true;
        }

        private void cSeznamAdres_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateElements();
        }

        private void cSmazAdresu_Click(object sender, RoutedEventArgs e)
        {
            if (cSeznamAdres.SelectedItems.Count == 0)
                return;

            // požádat o potvrzení smazání
            if (MessageBoxResult.Yes != MessageBox.Show(LargeXMLviewer.Languages.translates.Prejes_si_polozky_smazat, LargeXMLviewer.Languages.translates.Smazat_URL, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
                return;

            // The selection is copied into an array first, because removing items changes
            // SelectedItems while it would otherwise be enumerated. Every selected item must be a
            // string for this copy to succeed.
            string[] selectedUrls = new string[cSeznamAdres.SelectedItems.Count];
            cSeznamAdres.SelectedItems.CopyTo(selectedUrls, 0);

            foreach (string URL in selectedUrls)
                cSeznamAdres.Items.Remove(URL);
        }

        /// <summary>
        /// Opens a separate feed window for each selected address, and does nothing when the
        /// selection is empty.
        /// </summary>
        private void cZobrazObsah_Click(object sender, RoutedEventArgs e)
        {
            if (cSeznamAdres.SelectedItems.Count == 0)
                return;

            foreach (string item in cSeznamAdres.SelectedItems)
            {
                // otevření okna
                OknoProZobrazeniFeedu okno = new OknoProZobrazeniFeedu(application.MySettings);
                okno.Show(item);
            }
        }

        private void cSeznamAdres_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click reuses the view handler, which returns early when nothing is
            // selected.
            cZobrazObsah_Click(sender, e);
        }

        private void cExportUrls_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = LargeXMLviewer.Languages.translates.seznam_umístění; // Default file name
            dialog.DefaultExt = ".txt"; // Default file extension
            dialog.Filter = LargeXMLviewer.Languages.translates.Textové_soubory + "|*.txt"; // Filter files by extension

            // ShowDialog returns a nullable bool, so only an explicit true continues; cancelling
            // returns false.
            if (dialog.ShowDialog() == true)
            {
                UrlsFile ur = new UrlsFile(application.MySettings);
                ur.SaveUrlsToFile(cSeznamAdres, dialog.FileName);
            }
        }

        private void cImportUrls_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = LargeXMLviewer.Languages.translates.Textové_soubory + "|*.txt|" + LargeXMLviewer.Languages.translates.Všechny_soubory + "|*.*"; // Filter files by extension

            if (dialog.ShowDialog() == true)
            {
                UrlsFile ur = new UrlsFile(application.MySettings);
                // Unlike PridejAdresy, the summary is shown after every import regardless of the
                // counts.
                ImportStats stats = ur.LoadUrlsFromFile(cSeznamAdres, dialog.FileName);
                MessageBox.Show(String.Format(LargeXMLviewer.Languages.translates.ByloNaimportovano, stats.NewUrls, stats.OldUrls), LargeXMLviewer.Languages.translates.Import, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void cOAplikaci_Click(object sender, RoutedEventArgs e)
        {
            OAplikaciOkno okno = new OAplikaciOkno(application.MySettings);
            okno.ShowDialog();
        }

        private void cSeznamAdres_KeyDown(object sender, KeyEventArgs e)
        {
            // The delete handler ignores its event arguments, so null is passed. It still asks for
            // confirmation and still returns when nothing is selected.
            if (e.Key == Key.Delete)
                cSmazAdresu_Click(sender, null);

            // Ctrl+C zkopíruje vybranou URL adresu do schránky
            if (e.Key == Key.C && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && cSeznamAdres.SelectedValue != null)
                Clipboard.SetText((string)cSeznamAdres.SelectedValue);
        }

        private void cNewVersionLink_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the installer address to the shell. The whole application then
            // shuts down without any further prompt.
            Process.Start(updateManager.InstallatorUrl); 

            // ukončit aplikaci
            Application.Current.Shutdown();
        }

        private void cHlavniokno_DragEnter(object sender, DragEventArgs e)
        {
            // The hint stays in the status bar until DragLeave or Drop clears it.
            cStatusBar.SetStatusText(LargeXMLviewer.Languages.translates.PretazenimSouboruSpustite);
        }

        private void cHlavniokno_DragLeave(object sender, DragEventArgs e)
        {
            cStatusBar.SetStatusText("");
        }

        private void cHlavniokno_Drop(object sender, DragEventArgs e)
        {
            cStatusBar.SetStatusText("");

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of the dropped files' full paths.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // The dropped paths are added to the list only when the key states equal exactly
                // ControlKey. Otherwise each dropped file opens in its own feed window.
                if (e.KeyStates == DragDropKeyStates.ControlKey)
                {
                    PridejAdresy(files);
                }
                else
                {
                    foreach (string soubor in files)
                    {
                        OknoProZobrazeniFeedu okno = new OknoProZobrazeniFeedu(application.MySettings);
                        okno.Show(soubor);
                    }
                }
            }
        }

    }
}
