/*
 * Fills the About window's title and labels from the settings passed in; the OK button closes the
 * window, and clicking the link opens a web page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LargeXMLviewer.Classes;
using LargeXMLviewer.Languages;
using System.Diagnostics;

namespace LargeXMLviewer
{
    /// <summary>
    /// Interaction logic for oaplikaciokno.xaml
    /// </summary>
    public partial class OAplikaciOkno : Window
    {
        public OAplikaciOkno(MyAppSettings appSettings)
        {
            InitializeComponent();

            
                
            // The translated text is a format string that takes the application name as {0}.
            Title = String.Format(translates.O_aplikaci, appSettings.ApplicationName);

            this.cNameLabel.Content = appSettings.ApplicationNameWithVersion;
            this.cCopyright.Content = appSettings.AppCopyRight;
        }

        private void cButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cLink_MouseLeftButtonUp(object sender, EventArgs e)
        {
            // The address is handed to the shell, which opens it in the default browser.
            Process.Start("http://product-home.example/");
        }

       
    }
}
