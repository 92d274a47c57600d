/*
 * Base for Windows Forms programs: RunProgram loads the settings first, then runs the subclass
 * body, and outside debug mode sends any escaping exception to the error report.
 */
using System;
using System.Windows.Forms;

namespace TorriNo
{
    public abstract class ApplicationWinForm
    {
        public AppSettings AppSettings;
        public bool InDebugMode = false;

        public void RunProgram()
        {
            AppSettings = setApplicationSettings();
            // In debug mode exceptions propagate to the caller or debugger unreported.
            if (InDebugMode)
            {
                run();
            }
            else
            {
                try
                {
                    run();
                }
                catch (Exception e)
                {
                    new ExceptionManager().ProcessError(e, AppSettings);
                }
            }
        }
        
        protected abstract void run();

        protected abstract AppSettings setApplicationSettings();
    }
}
