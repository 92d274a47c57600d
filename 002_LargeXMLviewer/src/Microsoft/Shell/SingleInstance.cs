using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// Lets only the first launch with a given name run. A later launch sends its command line,
    /// program path first, to the first one over a named pipe and is told to exit.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static NamedPipeServerStream pipeServer;
        private static string channelName;
        private static Dispatcher dispatcher;

        /// <summary>
        /// Returns true for the first launch, which then listens for later ones; a later launch
        /// hands its arguments over and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // Jméno je pro každého uživatele jiné, každý má svou vlastní instanci
            channelName = uniqueName + Environment.UserName;

            bool firstInstance;
            singleInstanceMutex = new Mutex(true, channelName, out firstInstance);
            if (firstInstance)
            {
                // The dispatcher of the thread that runs the application; calls queued on it
                // before Run starts wait until then.
                dispatcher = Dispatcher.CurrentDispatcher;
                listen();
            }
            else
            {
                singleInstanceMutex.Close();
                signalFirstInstance(Environment.GetCommandLineArgs());
            }
            return firstInstance;
        }

        /// <summary>
        /// Stops listening and releases the name, from the thread that got true.
        /// </summary>
        public static void Cleanup()
        {
            if (pipeServer != null)
            {
                pipeServer.Close();
                pipeServer = null;
            }
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void listen()
        {
            pipeServer = new NamedPipeServerStream(channelName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            pipeServer.BeginWaitForConnection(onConnection, pipeServer);
        }

        /// <summary>
        /// Runs on a pool thread: reads one launch's arguments, passes them to the application on
        /// its own thread and waits for the next launch.
        /// </summary>
        private static void onConnection(IAsyncResult result)
        {
            NamedPipeServerStream server = (NamedPipeServerStream)result.AsyncState;
            List<string> args = new List<string>();
            try
            {
                server.EndWaitForConnection(result);
                BinaryReader reader = new BinaryReader(server);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    args.Add(reader.ReadString());
                }
            }
            catch (ObjectDisposedException)
            {
                // Cleanup closed the pipe
                return;
            }
            finally
            {
                server.Close();
            }

            dispatcher.BeginInvoke(new Action(() => ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
            listen();
        }

        private static void signalFirstInstance(string[] args)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(".", channelName, PipeDirection.Out))
            {
                try
                {
                    client.Connect(5000);
                }
                catch (TimeoutException)
                {
                    // The first instance does not answer; this launch ends all the same.
                    return;
                }
                BinaryWriter writer = new BinaryWriter(client);
                writer.Write(args.Length);
                foreach (string arg in args)
                {
                    writer.Write(arg);
                }
                writer.Flush();
            }
        }
    }
}
