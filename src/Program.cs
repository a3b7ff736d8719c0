/*
 * Starts the form only in the first instance, guarded by a named mutex. A later launch instead
 * brings the other running instance's window forward. It then writes its own command-line
 * arguments, without the program path, to the file at Paths.Arguments and exits.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;

namespace AMVComplex2
{
    static class Program
    {
        [DllImport("User32.dll")]
        private static extern IntPtr SetForegroundWindow(int hWnd);

        [DllImport("User32.dll")]
        private static extern Int32 ShowWindow(int hWnd, int nCmdShow);

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary> 
        [STAThread]
        static void Main()
        {
            bool createdNew;
            // createdNew is true only for the process that created the mutex. That process holds
            // the mutex until Application.Run returns and the using block disposes it.
            using (var mutex = new Mutex(true, "AMVComplex2Mutex", out createdNew))
            {
                if (createdNew)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new AMVComplex());
                }
                else
                {
                    var currentProcess = Process.GetCurrentProcess();
                    var runningProcess = Process.GetProcessesByName(currentProcess.ProcessName);
                    foreach (var process in runningProcess)
                    {
                        if (process.Id != currentProcess.Id)
                        {
                            // Command 1 shows the window normally, restoring it if it was
                            // minimised, before it is brought to the foreground.
                            ShowWindow(process.MainWindowHandle.ToInt32(), 1);
                            SetForegroundWindow(process.MainWindowHandle.ToInt32());
                            // Stops at the first process with the same name that is not this one.
                            break;
                        }
                    }

                    var args = Environment.GetCommandLineArgs();
                    // The first argument is the executable path, so it is left out. Nothing is
                    // written when no files were passed.
                    if (args.Length > 1)
                    {
                        var argsWithoutFirst = new string[args.Length - 1];
                        Array.Copy(args, 1, argsWithoutFirst, 0, args.Length - 1);
                        File.WriteAllLines(Paths.Arguments, argsWithoutFirst, Encoding.UTF8);
                    }
                }
            }
        }
    }
}
