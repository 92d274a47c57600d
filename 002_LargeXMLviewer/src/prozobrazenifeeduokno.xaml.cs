using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Windows.Input;

namespace LargeXMLviewer
{
    public partial class OknoProZobrazeniFeedu : Window
    {
        private XmlSourceStream SourceStream;
        private DispatcherTimer ScrollTimer = new DispatcherTimer();
        private BackgroundWorker DownloadWorker = new BackgroundWorker();
        private SearchOccurrencesWorker SearchOccurrencesWorker;
        private Classes.SearchHistory Searches;

        private int ActualVisibleLinesCount = 20;
        private Classes.MyAppSettings appSettings;
        private bool IsLoading = true;
        private string OldSearchText = "";
        private bool IsNewSearch = true;
        // Used for change value of '_Posuvnik' control by program code
        private bool IsNotHumanInteraction = false;

        /// <summary>
        /// Window constructor
        /// </summary>
        public OknoProZobrazeniFeedu(Classes.MyAppSettings appSettings)
        {
            InitializeComponent();
            this.appSettings = appSettings;
            Searches = new Classes.SearchHistory(appSettings.GetFullPathNameForPrivateFile("search.txt"));
            Searches.Fill(cVyhledejText.Items);

            // no occurrences yet found
            cOccurrences.Visibility = System.Windows.Visibility.Hidden;

            // pass taskbarInfo control into object myStatusBar to implement progress in taskbar ICON
            cStatusBar.SetTaskProgressBar(cTaskBarInfo);

            // App settings
            cVyhledejRegExp.IsChecked = ((App)Application.Current).Registry.SearchRegExp;
            // Setting IsChecked to true raises Checked, which writes the same value back to the
            // registry.
            cButtonValidaceXMLOnStart.IsChecked = ((App)Application.Current).Registry.ValidateOnStart;

            // Tooltips
            cButtonUlozitJako.ToolTip = Languages.translates.Uložit_jako;
            cVyhledejTlacitko.Content = Languages.translates.Hledej;
            cButtonZnovuNacist.ToolTip = Languages.translates.Znovu_načíst;
            cButtonValidaceXML.ToolTip = Languages.translates.Validace_XML;
            cButtonValidaceXMLOnStart.ToolTip = Languages.translates.Validace_XML_pri_startu;

            // initialize delay timer for mouse scrolling
            ScrollTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            ScrollTimer.Stop(); 
            ScrollTimer.Tick += (sender, e) =>
            {
                // Stopped first so the refresh runs once per pause, not every 200 ms.
                ScrollTimer.Stop();
                RefreshContent();
            };
        }
    

        /// <summary>
        /// Set window title (URL address) and show window
        /// </summary>
        /// <param name="sourceUri"></param>
        public void Show(string sourceUri)
        {
            Title = sourceUri;
            // Only http and https, in any letter case, are read from the web; any other string is
            // opened as a local file path.
            if (sourceUri.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) || sourceUri.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
            {
                SourceStream = new HttpXmlSourceStream(sourceUri);
            }
            else
            {
                SourceStream = new LocalFileXmlSourceStream(sourceUri);
            }
            // SourceStream must be set before showing, because Loaded starts the load with it.
            Show();
        }

        /// <summary>
        /// OBSŁUHA UDÁLOSTI NAČTENÍ OKNA
        /// Jakmile je okno načteno , je nutné zavolat funkci starající stahování zdrojových dat a řádků
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadFile();
        }

        private void LoadFile()
        {
            // Status text infrom che user about download progrebut BackgroundWorker je prováděn v background tasku a proto se UI nezasekne
            cStatusBar.SetStatusText(Languages.translates.Načítám_soubor + " ...");

            // Escheptiuy Elements that waits until separate download Thread is compleeted
            cInfoOSouboru.Content = "";
            setEnableToElementsDuringProgress(false);
            // RefreshContent must not read the stream while the worker rebuilds it.
            IsLoading = true;

            // Object BackgroundWorker will control and run our asynchrons function DownloadWorker_DoWork
            DownloadWorker = new BackgroundWorker();

            // The operation can report progress (e.ProgressPercentage ve funkci DownloadWorker_ProgressChanged). This is typically used for updating a progress bar or percentage indicator during the operation. Nastavíme na true .
            DownloadWorker.WorkerReportsProgress = true;

            // Nastavíme na true i povolení rušit downloadovní operaci
            DownloadWorker.WorkerSupportsCancellation = true;

            // Registrace náš událostních handlerů
            DownloadWorker.DoWork += DownloadWorker_DoWork;
            DownloadWorker.ProgressChanged += DownloadWorker_ProgressChanged;
            DownloadWorker.RunWorkerCompleted += DownloadWorker_RunWorkerCompleted;

            // Na status baru se stavovým řádkem zapneme část pro zobrazení progressu 
            cStatusBar.StartProgress(DownloadWorker);

            // Spuštění asynchronního vlákna pro stahování xml feedu
            DownloadWorker.RunWorkerAsync(SourceStream);

            // Recreated with each load; Closing and text changes call it, so it must exist before
            // they can fire.
            this.SearchOccurrencesWorker = new SearchOccurrencesWorker(SourceStream, cVyhledejText.Text, cOccurrences, cStatusBar);
        }

        /// <summary>
        /// Asynchronní vlákno pro stahování xml feedu
        /// </summary>
        private void DownloadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var bw = (BackgroundWorker)sender;
            SourceStream.DownloadAndPrepair(bw);
            if (bw.CancellationPending)
            {
                // Without this RunWorkerCompleted would not see Cancelled and would treat the
                // stream as fully loaded.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Aktualizuje progress bar přejímá hodnoty z DownloadWorker_DoWork a volá 
        /// DownloadWorker.ReportProgress v této funkci je pak továděna aktualizace grafického zobrazení progresbaru
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is cast to string, so progress must be reported with a string or null.
            cStatusBar.SetProgress(e.ProgressPercentage, (string)e.UserState);
        }

        /// <summary>
        /// Událost probíhá po skončení jak tak i za chybových okolností
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // Okno se po zrušení downloadu zavře
                Close();
            }
            else if (e.Error != null)
            {
                // The window cannot work without the loaded data, so any load error closes it
                // after the message.
                MessageBox.Show(e.Error.GetType().Name + ": " + e.Error.Message + "\n" + e.Error.StackTrace, Languages.translates.Chyba, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
            else
            {
                if (((App)Application.Current).Registry.ValidateOnStart)
                {
                    // Validation runs before the controls are enabled and shows a modal result, so
                    // the content appears only after it is dismissed.
                    cValidate_Click(null, null);
                }

                // Must be cleared before the slider is set below, otherwise RefreshContent returns
                // early and nothing shows.
                IsLoading = false;

                setEnableToElementsDuringProgress(true);
                cStatusBar.StopProgress();
                cPosuvnik.Minimum = 0;
                // Ten lines are held back from the range, so 1000 lines give a slider range of 0
                // to 990.
                cPosuvnik.Maximum = SourceStream.GetLinesCount() - 10;
                // fire RefreshContent when value is changed and IsNotHumanInteraction has value true 
                IsNotHumanInteraction = true;
                cPosuvnik.Value = cPosuvnik.Maximum;
                IsNotHumanInteraction = false;

                cStatusBar.SetStatusText("");
                
                cVyhledejText.Focus();

                cInfoOSouboru.Content = string.Format(Languages.translates.MB_řádků, appSettings.NiceFileSize(SourceStream.GetDataSize()), SourceStream.GetLinesCount());
                RefreshContent();
            }
        }

        private void RefreshContent()
        {
            if (IsLoading) return;
            ActualVisibleLinesCount = GetVisibleLines();
            // A box only one to three rows high gives zero or less, and nothing is drawn then.
            if (ActualVisibleLinesCount <= 0) return;

            int line = GetActualLine();
            string[] data = SourceStream.GetLinesFromPosition(line, ActualVisibleLinesCount);
            cObsah.Document.Blocks.Clear();

            foreach (string aktRadek in data)
            {
                // A null entry ends the data, so stop there.
                if (aktRadek == null) break;

                // Incremented before display, so numbering starts at 1: start index 0 shows "1: ".
                line++;
                Paragraph para = new Paragraph();
                Run radek = new Run();
                radek.Text = line + ": ";
                radek.Foreground = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                para.Inlines.Add(radek);

                string text = aktRadek;
                // Lines over 1000 characters are cut to 1000 plus "...", and highlighting and
                // search marks see only the cut text.
                if (aktRadek.Length > 1000)
                {
                    text = aktRadek.Substring(0, 1000) + "...";
                }

                radek = new Run();
                radek.Text = text;
                para.Inlines.Add(radek);

                // syntax highlighting
                var syntaxHighlighter = new SyntaxHighlighter();
                syntaxHighlighter.Apply(para);

                // add search highlight 
                if(this.IsValidSearchText())
                {
                    syntaxHighlighter.ApplySearch(para, cVyhledejText.Text, cVyhledejRegExp.IsChecked == true);
                }

                cObsah.Document.Blocks.Add(para);
            }
            // allow horizontal lines (not traped by page width)
            cObsah.Document.PageWidth = 10000;
            foreach(Paragraph par in cObsah.Document.Blocks)
            {
                // Same LineHeight as the measuring paragraphs in GetVisibleLines, so the measured
                // row count matches what is shown.
                par.LineHeight = 1;
            }
            
        }

        /// <summary>
        /// Změna hodnoty posuvníku na pravé straně okna
        /// </summary>
        private void cPosuvnik_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsNotHumanInteraction)
            {
                // Change of Posuvnik.Value by computer without human interaction
                RefreshContent();
            }
            else
            {
                // Change of Posuvnik.Value can happen during long time
                ScrollTimer.Stop();
                // Restarting the 200 ms timer on every change means a drag or a run of wheel
                // notches causes a single refresh once movement pauses.
                ScrollTimer.Start();
            }
        }

        /// <summary>
        /// Událost na uzavření okna
        /// </summary>
        private void cProzobrazeniFeeduOkno_Closing(object sender, CancelEventArgs e)
        {
            if (DownloadWorker.IsBusy)
            {
                DownloadWorker.CancelAsync();
                cObsah.Document.Blocks.Clear();
                cObsah.AppendText(" ... " + Languages.translates.přerušuju_stahování_a_zavírám_okno + " ...");
                cStatusBar.StopProgress();
                // Closing waits for the worker to stop; RunWorkerCompleted then calls Close again,
                // and by then IsBusy is false.
                e.Cancel = true;
            }

            // stop search of occurrences
            if(this.SearchOccurrencesWorker.IsBusy)
            {
                this.SearchOccurrencesWorker.CancelAsync();
            }

        }

        /// <summary>
        /// Událost na zavření okna
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            SourceStream.Close();
        }

        /// <summary>
        /// Vrátí hodnotu aktuálního posunutí feedu
        /// </summary>
        /// <returns></returns>
        private int GetActualLine()
        {
            return (int)(cPosuvnik.Maximum - cPosuvnik.Value);
        }

        /// <summary>
        /// Detekuje zda vyhledávaný text je platný
        /// </summary>
        /// <returns></returns>
        private bool IsValidSearchText()
        {
            // An empty string is rejected, and so is a pattern that does not parse when the pattern
            // search is on; whitespace alone is still searched.
            if (cVyhledejText.Text == "")
            {
                return false;
            }

            if (cVyhledejRegExp.IsChecked == true)
            {
                // RefreshContent asks once per shown line, so the pattern is parsed through the
                // static Regex cache, with the options the searches use, not anew each time.
                try
                {
                    System.Text.RegularExpressions.Regex.IsMatch("", cVyhledejText.Text, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Událost z GUI okna na stisk tlačítka k hledání daného textu
        /// </summary>
        private void cVyhledejTlacitko_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsValidSearchText() == false)
            {
                return;
            }

            this.cVyhledejTlacitko.Content = Languages.translates.Hledám + " ...";
            this.cVyhledejTlacitko.IsEnabled = false;

            // The search runs from a short timer so the disabled button and its new text are
            // rendered before the search blocks the UI thread.
            DispatcherTimer vyhledejTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 10) };

            if (IsNewSearch)
            {
                var search = cVyhledejText.Text;
                Searches.Add(search);
                Searches.Fill(cVyhledejText.Items);
                cVyhledejText.Text = search; // compley Items manipulation killed text
            }

            // základní řetězec s každým nalezením může jít kousek dál
            vyhledejTimer.Tick += (sender2, args) =>
            {
                // Stopped at once so the search runs only once per click.
                if (vyhledejTimer != null) vyhledejTimer.Stop();

                int line = GetActualLine();
                // Continuing starts one line past the current top, or the same hit would be found
                // again.
                if (!IsNewSearch) // při pokračování v hledání chci hodnotu o jeden větší
                    line = line + 1;
                int line2 = SourceStream.FindNextTerm(line, cVyhledejText.Text, cVyhledejRegExp.IsChecked == true);
                // Setting the slider to a new value already refreshes through ValueChanged; an
                // extra refresh is needed only when the hit is the line already on top and the
                // value does not change.
                bool discardRefresh = (line2 != GetActualLine());
                if (line2 == -1)
                {
                    // nezdařilo se najít řetězec
                    MessageBox.Show(Languages.translates.Zadany_vyraz_nebyl_nalezen ?? "", Languages.translates.Hledání, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    this.IsNotHumanInteraction = true;
                    this.cPosuvnik.Value = this.cPosuvnik.Maximum - line2;
                    this.IsNotHumanInteraction = false;
                }

                if (!discardRefresh)
                    RefreshContent();

                this.cVyhledejTlacitko.Content = Languages.translates.Hledej_další;
                this.cVyhledejTlacitko.IsEnabled = true;

                // start search of occurreces
                if (line2 != -1 && this.IsNewSearch)
                {
                    // The occurrence count starts only after the first hit of a new search, not on
                    // each find next. It counts the term searched now.
                    this.SearchOccurrencesWorker = new SearchOccurrencesWorker(SourceStream, cVyhledejText.Text, cOccurrences, cStatusBar);
                    this.SearchOccurrencesWorker.RunWorkerAsync();
                }
                
                this.IsNewSearch = false;

            };

            vyhledejTimer.Start();
        }

        /// <summary>
        /// Zjistí počet viditelných řádek v okně
        /// </summary>
        /// <returns></returns>
        private int GetVisibleLines()
        {
            cObsah.Document.Blocks.Clear();

            // Fills the box with 100 one-space paragraphs at the same LineHeight RefreshContent
            // uses, then finds which one sits at the bottom edge. This clears the document, so the
            // caller must redraw it.
            for (int i = 0; i < 100; i++)
            {
                Paragraph par = new Paragraph();
                par.Inlines.Add(" ");
                par.LineHeight = 1;
                cObsah.Document.Blocks.Add(par);
            }

            Point aktPos = new Point();
            aktPos.X = 1;
            aktPos.Y = cObsah.ActualHeight - 1;
            TextPointer pt = cObsah.GetPositionFromPoint(aktPos, true);
            // No position is found while the box has no usable layout, so fall back to 20 lines.
            if (pt == null) return 20;

            int count = 0;
            foreach (Paragraph par in cObsah.Document.Blocks)
            {
                count++;
                if (par == pt.Paragraph)
                {
                    // Three rows are dropped as a margin so the last shown line is not cut off; at
                    // most 97 lines are reported.
                    return count - 3;
                }
            }

            return 20;
        }


        
        /// <summary>
        /// Event na změnu velikosti okna přizpůsobí znovu načíst obsah
        /// </summary>
        private void cProzobrazeniFeeduOkno_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshContent();
        }


        /// <summary>
        /// Event na scrollování kolečkem od myši na prvku s obsahem feedu
        /// </summary>
        private void cObsah_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel up raises Value, which moves toward the start because the slider is inverted.
            // Each notch moves three lines whatever the Delta size, and the slider clamps at its
            // ends.
            cPosuvnik.Value += (e.Delta > 0) ? 3 : -3;  // po tři řádky nebo o maximum to může dojet

        }

        /// <summary>
        /// Událost při změně vyhledávaného textu ve vstupním parametru 'cVyhledejText'
        /// </summary>
        private void cVyhledejText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsLoading)
                return;

            // Compared with the last text so that writing the same text back, as the history
            // refresh does, does not restart the search.
            if (OldSearchText != cVyhledejText.Text)
            {
                // registrace že nastala změna
                OldSearchText = cVyhledejText.Text;

                //změna textu na tlačítku
                cVyhledejTlacitko.Content = Languages.translates.Hledej;
                cOccurrences.Visibility = System.Windows.Visibility.Hidden;

                // cancel search occurrences
                if (this.SearchOccurrencesWorker.IsBusy) 
                {
                    this.SearchOccurrencesWorker.CancelAsync();
                }

                this.IsNewSearch = true;
            }
        }

        private void cValidate_Click(object sender, RoutedEventArgs e)
        { 
            XmlValidator validator = new XmlValidator();
            // Reads the whole data stream on the UI thread; null means the XML is valid.
            Exception ex = validator.CheckValidity(SourceStream.GetDataStream());
            if (ex == null)
            {
                MessageBox.Show(Languages.translates.Soubor_XML_je_validní, Languages.translates.Validace_XML, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(ex.GetType().Name + ": " + ex.Message, Languages.translates.Chyba_v_XML, MessageBoxButton.OK, MessageBoxImage.Warning); 
            }
        }

        public void cSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog1.FileName = Languages.translates.soubor;
            saveFileDialog1.DefaultExt = ".xml";
            saveFileDialog1.Filter = Languages.translates.XML_dokumenty + "|*.xml|" + Languages.translates.Textové_soubory + "|*.txt";

            if (saveFileDialog1.ShowDialog() == true)
            {
                SourceStream.SaveCopyToFile(saveFileDialog1.FileName);
            }
        }

        private void setEnableToElementsDuringProgress(bool isEnabled)
        {
            // tlačítko na hledání
            cVyhledejText.IsEnabled = isEnabled;
            cVyhledejTlacitko.IsEnabled = isEnabled;
            // textbox vstupu do hledání
            cVyhledejRegExp.IsEnabled = isEnabled;
            // vertikální posuvník s možností skákání na vzdálenější místa
            cPosuvnik.IsEnabled = isEnabled;
            cToolBar.IsEnabled = isEnabled;
        }

        private void cButtonZnovuNacist_Click(object sender, RoutedEventArgs e)
        {
            LoadFile();
        }

        private void cVyhledejRegExp_Changed(object sender, RoutedEventArgs e)
        {
            App app = (App)Application.Current;
            app.Registry.SearchRegExp = cVyhledejRegExp.IsChecked == true;
        }

        private void cButtonValidaceXMLOnStart_Checked(object sender, RoutedEventArgs e)
        {
            App app = (App)Application.Current;
            app.Registry.ValidateOnStart = true;
        }

        private void cButtonValidaceXMLOnStart_Unchecked(object sender, RoutedEventArgs e)
        {
            App app = (App)Application.Current;
            app.Registry.ValidateOnStart = false;
        }
    }
}
