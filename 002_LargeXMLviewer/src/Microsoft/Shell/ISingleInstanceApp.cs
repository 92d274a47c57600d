using System.Collections.Generic;

namespace Microsoft.Shell
{
    /// <summary>
    /// Lets a running instance receive the command line of a second launch instead of starting
    /// another copy.
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// ondle command line arguments when application sends new instance to this one
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        bool SignalExternalCommandLineArgs(IList<string> args);//nám se to tu hodí na spuštění verze s parametrem z jiné instance 
    }
}
