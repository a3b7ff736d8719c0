/*
 * Main window that turns video files into encoding tasks and runs them one at a time. Paths arrive
 * from the command line at startup, from drag-and-drop, from the open dialog, and from a worker
 * thread that polls an arguments file every second. Each path goes through AddFile, which picks
 * task types from currentSettings, and then AddTask, which adds a ProcessControl and enqueues the
 * task. UpdateQueue starts the next Waiting task only when none is current, and OnTaskFinished
 * logs the task and pulls the next one. The selected settings value is read and clamped at startup
 * and written back on close.
 */
using System;
using System.Globalization;
using System.IO;
using System.Media;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AMVComplex2
{
    public partial class AMVComplex : Form
    {
        /// <summary>
        /// Chooses which task types AddFile creates; it is stored on disk as its integer value.
        /// </summary>
        private CodingSettings currentSettings;
        /// <summary>
        /// Loop flag for the polling thread; closing the form clears it, so the thread exits after
        /// its current sleep.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// The single started task; null means nothing is running, and only then does UpdateQueue
        /// start another.
        /// </summary>
        private BaseTask currentTask;

        /// <summary>
        /// FIFO of tasks waiting to run; AddTask locks it while enqueueing and starting.
        /// </summary>
        private readonly System.Collections.Generic.Queue<BaseTask> tasksQueue = new System.Collections.Generic.Queue<BaseTask>();

        public AMVComplex()
        {
            // Set before the thread starts, or the polling loop would exit at once.
            this.isRunning = true;
            this.InitializeComponent();

            // Settings must load before the command-line files, because AddFile picks task types
            // from currentSettings.
            this.LoadSettings();
            this.ClearLog();
            this.LoadFilesFromCommandLine();
            // The thread is not marked as background, so it keeps running until the loop sees
            // isRunning false.
            Thread thread = new Thread(this.StartArgumentsServer);
            thread.Start();
        }

        private void StartArgumentsServer()
        {
            while (this.isRunning)
            {
                // The thread sleeps first, so the file is checked about once a second.
                Thread.Sleep(1000);

                try
                {
                    if (File.Exists(Paths.Arguments))
                    {
                        string[] fileNames = File.ReadAllLines(Paths.Arguments, Encoding.UTF8);
                        // The file is deleted right after reading, so the same list is not queued
                        // twice.
                        File.Delete(Paths.Arguments);

                        foreach (var fileName in fileNames)
                        {
                            if (File.Exists(fileName))
                            {
                                // This runs on the worker thread, so BeginInvoke moves AddFile
                                // onto the UI thread without waiting for it.
                                if (this.panelProcesses.InvokeRequired)
                                {
                                    this.panelProcesses.BeginInvoke((MethodInvoker)(() => this.AddFile(fileName)));
                                }
                                else
                                {
                                    this.AddFile(fileName);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Only the message is logged, and the loop keeps polling.
                    File.AppendAllText(Paths.LogFile, exception.Message);
                }
            }
        }

        private void LoadFilesFromCommandLine()
        {
            string[] arguments = Environment.GetCommandLineArgs();
            // Starts at 1 because element 0 of GetCommandLineArgs is the program itself.
            for (int i = 1; i < arguments.Length; i++)
            {
                if (File.Exists(arguments[i]))
                {
                    this.AddFile(arguments[i]);
                }
            }
        }

        private void LoadSettings()
        {
            if (File.Exists(Paths.Settings))
            {
                try
                {
                    string text = File.ReadAllText(Paths.Settings).Trim();
                    // Non-numeric text makes int.Parse throw, and the catch falls back to Amvnews.
                    int value = int.Parse(text);
                    value = Math.Max(0, value);
                    // Clamps into 0..Custom; for example "-3" becomes 0, and anything above
                    // (int)Custom becomes Custom.
                    value = Math.Min((int)CodingSettings.Custom, value);
                    this.currentSettings = (CodingSettings)value;
                }
                catch
                {
                    this.currentSettings = CodingSettings.Amvnews;
                }
            }
            else
            {
                this.currentSettings = CodingSettings.Amvnews;
            }

            this.UpdateSettingsLabel();
        }

        private void ClearLog()
        {
            // 5242880 is 5 × 1024 × 1024, so the log is deleted at startup only when it exceeds 5
            // MiB.
            if (File.Exists(Paths.LogFile) && new FileInfo(Paths.LogFile).Length > 5242880)
            {
                File.Delete(Paths.LogFile);
            }
        }

        private void AmvComplexDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : (e.Data.GetDataPresent(DataFormats.Text) ? DragDropEffects.Copy : DragDropEffects.None));
        }

        private void AmvComplexDragDrop(object sender, DragEventArgs e)
        {
            // Text is checked first; a text drop that is not an existing path adds nothing, even
            // if file-drop data is also present.
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                string text = (string)e.Data.GetData(DataFormats.Text);
                if (File.Exists(text))
                {
                    this.AddFile(text);
                    return;
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Every dropped path is checked, and missing ones are skipped.
                Array array = (Array)e.Data.GetData(DataFormats.FileDrop);
                foreach (string text in array)
                {
                    if (File.Exists(text))
                    {
                        this.AddFile(text);
                    }
                }
            }
        }

        private void AddTask(BaseTask task)
        {
            ProcessControl newProcess = new ProcessControl { Dock = DockStyle.Top };

            var processes = new System.Collections.Generic.List<Control>();
            foreach (Control process in this.panelProcesses.Controls)
            {
                processes.Add(process);
            }

            // The controls are rebuilt so that the new control comes first in the collection,
            // ahead of the existing ones in their old order.
            this.panelProcesses.Controls.Clear();

            processes.Reverse();
            processes.Add(newProcess);
            processes.Reverse();

            this.panelProcesses.Controls.AddRange(processes.ToArray());

            newProcess.SetTask(task);
            // The handler is attached before the task is enqueued and possibly started, so its
            // finish cannot be missed.
            task.TaskFinished += this.OnTaskFinished;

            lock (this.tasksQueue)
            {
                this.tasksQueue.Enqueue(task);
                this.UpdateQueue();
            }
        }

        private void UpdateQueue()
        {
            // Dequeues until it finds a Waiting task or the queue is empty; for example, with [A
            // not waiting, B waiting], A is dropped and B starts.
            if (this.currentTask == null && this.tasksQueue.Count > 0)
            {
                do
                {
                    this.currentTask = this.tasksQueue.Dequeue();
                } while (this.currentTask.State != TaskState.Waiting && this.tasksQueue.Count > 0);

                // If the last task taken was not Waiting either, nothing is started.
                if (this.currentTask.State != TaskState.Waiting)
                {
                    this.currentTask = null;
                }

                if (this.currentTask != null)
                {
                    this.currentTask.Start();
                }
            }
        }

        private void OnTaskFinished(BaseTask task)
        {
            // The log is appended for every finished task, not only the current one.
            File.AppendAllText(Paths.LogFile, task.Log);
            if (task == this.currentTask)
            {
                this.currentTask = null;
                this.UpdateQueue();

                // The sound plays only when the queue had nothing left to start.
                if (this.currentTask == null)
                {
                    SystemSounds.Question.Play();
                }
            }
        }

        private void AMVComplexFormClosing(object sender, FormClosingEventArgs e)
        {
            this.isRunning = false;
            this.SaveSettings();

            // The queue is cleared before the kill, so any later UpdateQueue call finds nothing to
            // start.
            this.tasksQueue.Clear();
            if (this.currentTask != null)
            {
                this.currentTask.Kill();
            }
        }

        private void SaveSettings()
        {
            try
            {
                // Written with the invariant culture as a plain integer, matching the int.Parse in
                // LoadSettings.
                File.WriteAllText(Paths.Settings, ((int)this.currentSettings).ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception exception)
            {
                File.AppendAllText(Paths.LogFile, exception.Message);
            }
        }

        private void AMVComplexClick(object sender, EventArgs e)
        {
            if (this.openVideoDialog.ShowDialog(this) == DialogResult.OK)
            {
                foreach (string fileName in this.openVideoDialog.FileNames)
                {
                    if (File.Exists(fileName))
                    {
                        this.AddFile(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Amvnews and Weltaren queue two tasks per file, the standard one first and then the
        /// preview.
        /// </summary>
        private void AddFile(string fileName)
        {
            switch (this.currentSettings)
            {
                case CodingSettings.Amvnews:
                    this.AddTask(new AmvnewsStandartTask(fileName));
                    this.AddTask(new AmvnewsPreviewTask(fileName));
                    break;
                case CodingSettings.Weltaren:
                    this.AddTask(new WeltarenStandartTask(fileName));
                    this.AddTask(new WeltarenPreviewTask(fileName));
                    break;
                // Delux and Custom queue a single task; any other settings value queues nothing.
                case CodingSettings.Delux:
                    this.AddTask(new DeluxTask(fileName));
                    break;
                case CodingSettings.Custom:
                    this.AddTask(new CustomTask(fileName));
                    break;
            }
        }

        private void BtnPrevSettingsClick(object sender, EventArgs e)
        {
            int settings = (int)this.currentSettings;
            // Steps back, wrapping from 0 around to Custom.
            if (settings == 0)
            {
                this.currentSettings = CodingSettings.Custom;
            }
            else
            {
                this.currentSettings = (CodingSettings)(settings - 1);
            }

            this.UpdateSettingsLabel();
        }

        private void BtnNextSettingsClick(object sender, EventArgs e)
        {
            int settings = (int)this.currentSettings;
            // Steps forward, wrapping from Custom back to 0; for example, from 1 the result is 2.
            if (this.currentSettings == CodingSettings.Custom)
            {
                settings = 0;
            }
            else
            {
                settings++;
            }
            this.currentSettings = (CodingSettings)settings;

            this.UpdateSettingsLabel();
        }

        private void UpdateSettingsLabel()
        {
            // Stays empty if currentSettings matches no case.
            string settingsLabel = "";
            switch (this.currentSettings)
            {
                case CodingSettings.Amvnews:
                    settingsLabel = "amvnews.ru основная и превью";
                    break;
                case CodingSettings.Weltaren:
                    settingsLabel = "weltaren.ru основная и превью";
                    break;
                case CodingSettings.Delux:
                    settingsLabel = "делюкс версия";
                    break;
                case CodingSettings.Custom:
                    settingsLabel = "пользовательские настройки";
                    break;
            }

            // The InvokeRequired check makes this method safe to call from any thread, not only
            // the UI thread.
            if (this.lblSettinsName.InvokeRequired)
            {
                this.lblSettinsName.BeginInvoke((MethodInvoker)(() => this.lblSettinsName.Text = settingsLabel));
            }
            else
            {
                this.lblSettinsName.Text = settingsLabel;
            }
        }
    }
}
