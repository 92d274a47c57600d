/*
 * Shows the error report form for an exception and blocks until that form is closed.
 */
using System;

namespace TorriNo
{
    class ExceptionManager
    {
        public void ProcessError(Exception ex, AppSettings appSettings)
        {
            // Prikaži izjavu o grešci
            ExceptionReporter rep = new ExceptionReporter(appSettings, ex);
            System.Windows.Forms.Application.Run(rep);
        }
    }
}
