/*
 * Dialog that collects one address, either typed or chosen from a combo box filled from the passed
 * list, or a file path picked through an open-file dialog. A picked path takes priority over typed
 * text, and any later typing discards it. Confirming stores the result in PridanaAdresa and closes
 * the window; if the window closes any other way the field stays "".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace LargeXMLviewer
{
    public partial class PridaniUrlAddresyOkno : Window
    {
        // Adresa jež bude přidána
        public string PridanaAdresa = "";

        /// <summary>
        /// Konstruktor pro okno; Předaný seznam s případným předdefinovaným textem načte ComboBox
        /// </summary>
        /// <param name="cSeznamAdres"></param>
        public PridaniUrlAddresyOkno(ListBox cSeznamAdres)
        {
            InitializeComponent();

            cLabelPridejAdresuZAdresare.Content = Languages.translates.Pridej_URL;
            cPridejAdresu.Content = Languages.translates.Přidej_novou_URL;
            Title = Languages.translates.Přidání_URL_adresy;
            cZvolitSoubor.Content = Languages.translates.Otevrit_adresar;
            cLabelVyberSoubor.Content = Languages.translates.Nebo_vyber_soubor;
            cCestaSouboru.Content = "";

            // Vložení seznamu XML feedů na Combo box
            this.cAdresaNoveUrl.Items.Clear();
            // foreach casts each item to string, so a non-string item in the list throws
            // InvalidCastException.
            foreach (string a in cSeznamAdres.Items)
            {
                this.cAdresaNoveUrl.Items.Add(a);
            }
        }

        /// <summary>
        /// Event na přidání nové adresy
        ///  nová adresa je uložená v globální proměnné PridanaAdresa
        /// </summary>
        void cPridejAdresu_Click(object sender, RoutedEventArgs e)
        {
            // Only typed text is trimmed; a non-empty file label always wins over the combo text.
            string noveUrl = cCestaSouboru.Content.ToString().Length > 0 ? cCestaSouboru.Content.ToString() : cAdresaNoveUrl.Text.Trim();
            if (noveUrl == "")
            {
                // Nothing entered: the window stays open and PridanaAdresa is unchanged.
                return;
            }
            this.PridanaAdresa = noveUrl;
            Close();
        }

        private void cPridaniUrlAdresyOkno_Loaded(object sender, RoutedEventArgs e)
        {
            this.cAdresaNoveUrl.Focus();
        }

        private void cZvolitSoubor_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            openFileDialog1.Filter = Languages.translates.Textové_soubory + "|*.xml;*.txt|" + Languages.translates.Všechny_soubory + "|*.*";

            if (openFileDialog1.ShowDialog() == true)
            {
                // Clearing the text first means any TextChanged it raises, which empties the file
                // label, runs before the path is stored.
                cAdresaNoveUrl.Text = "";
                cCestaSouboru.Content = openFileDialog1.FileName;
            }

        }

        private void cAdresaNoveUrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing discards a picked file, so confirming then uses the typed address.
            cCestaSouboru.Content = "";
        }
    }
}
