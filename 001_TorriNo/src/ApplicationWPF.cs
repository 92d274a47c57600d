/*
 * WPF application base that takes its settings from the subclass at construction and turns any
 * unhandled UI-thread exception into an error report, then exits with code 1.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace TorriNo
{
    public abstract class ApplicationWPF : Application
    {
        public AppSettings ApplicationSettings;

        /// <summary>
        /// Called from the base constructor before the subclass constructor body runs, so overrides
        /// can't rely on fields that body sets.
        /// </summary>
        protected abstract AppSettings setApplicationSettings();

        public ApplicationWPF()
        {
            // Mora se staviti na konstruktor, kako bi se kod konstrukcije GUI koristile informacije
            this.ApplicationSettings = setApplicationSettings();

            DispatcherUnhandledException += UnhandledException;
        }

        protected void UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            new ExceptionManager().ProcessError(e.Exception, this.ApplicationSettings);
            e.Handled = true;
            Shutdown(1);
        }
    }
}
