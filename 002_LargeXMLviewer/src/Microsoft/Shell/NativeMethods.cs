using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace Microsoft.Shell
{
    /// <summary>
    /// Skips the runtime's unmanaged-code permission check on each call to the native functions
    /// declared in this class.
    /// </summary>
    [SuppressUnmanagedCodeSecurity()]
    static class NativeMethods
    {
        #region code from Microsoft.Shell.Common.Utility

        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "CommandLineToArgvW")]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] String cmdLine, out Int32 numArgs);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "LocalFree")]
        private static extern IntPtr _LocalFree(IntPtr hMem); // Do NOT use SafeHandle for this – See http://blogs.msdn.com/b/bclteam/archive/2005/03/21/400400.aspx  "On a related note, the reliability characteristics of this method happen to be different from the CLR's, allowing for an ABA problem described in this month's Security Briefs."

        /// <summary>
        /// Splits a command line using the shell's own quoting rules and returns one string per
        /// argument.
        /// </summary>
        public static string[] CommandLineToArgvW(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;

            try
            {
                Int32 numArgs = 0;

                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                // A null pointer means the call failed. Win32Exception picks up the last Win32
                // error code.
                if (argv == IntPtr.Zero)
                    throw new Win32Exception();

                var result = new string[numArgs];

                for (int i = 0; i < numArgs; i++)
                {
                    // argv is an array of pointers, so element i sits i pointer-sizes in; in a
                    // 64-bit process that is 8 bytes per step.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }

                return result;
            }
            finally
            {
                // The shell returns argv as one block. It is released here even when copying an
                // argument throws.
                _LocalFree(argv);
            }
        }
        #endregion
    } // class NativeMethods
}
