using System;
using TorriNo;

namespace TorriNoExample
{
    /// <summary>
    /// A program whose run fails, so RunProgram opens the library's error report.
    /// </summary>
    class Program : ApplicationWinForm
    {
        [STAThread]
        static void Main()
        {
            new Program().RunProgram();
        }

        protected override AppSettings setApplicationSettings()
        {
            return new AppSettings("TorriNo Example", "TorriNoExample", "TorriNo Example", "1.0");
        }

        protected override void run()
        {
            throw new InvalidOperationException("The example fails on purpose.");
        }
    }
}
