/*
 * Runs the viewer as a single instance: only the first process to claim the shared name starts the
 * WPF app, and later launches hand their command line to it through SignalExternalCommandLineArgs,
 * which opens a feed window or brings the main window forward.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LargeXMLviewer.Classes;
using Microsoft.Shell;
using TorriNo;
using RegistryStorage = LargeXMLviewer.Classes.RegistryStorage;

namespace LargeXMLviewer
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : ISingleInstanceApp
	{
		/// <summary>
		/// Every instance must use this same name to find the first one.
		/// </summary>
		private const string Unique = "LargeXMLViewerOnInstance";
		public RegistryStorage Registry;

		[STAThread]
		public static void Main()
		{
			if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
			{
				var application = new App();
				application.InitializeComponent();
				application.Run();

				// Allow single instance code to perform cleanup operations
				SingleInstance<App>.Cleanup();
			}
		}

		public App()
		{
			Registry = new RegistryStorage(MySettings.ApplicationNameAsFolder);
		}

		protected override TorriNo.AppSettings setApplicationSettings()
		{
			return new MyAppSettings();
		}

		public MyAppSettings MySettings
		{
			// The cast holds because setApplicationSettings supplies a MyAppSettings.
			get { return (MyAppSettings) ApplicationSettings; }
		}

		#region ISingleInstanceApp Members
		public bool SignalExternalCommandLineArgs(IList<string> args)
		{
			// handle command line arguments of second instance

			if (args.Count > 1)
			{
                // Index 0 is the executable path, so args[1] is the first real argument.
                OknoProZobrazeniFeedu okno = new OknoProZobrazeniFeedu(MySettings);
                okno.Show(args[1]);
			}
			else
			{
				// bring window to foreground
				MainWindow.Activate();
			}


			return true;
		}
		#endregion
	}
}
