/*
 * Tests the whole program through its real form, calling the form's and rows' private handlers and
 * reading their private fields by reflection, with clips made by ffmpeg. Each test instance gets
 * its own temporary folder for clips and outputs, and saves the tool files it may overwrite, so
 * Dispose can close every form it opened and put those files back. Encode is the common path: it
 * writes a saved profile, opens a form, adds one clip, and pumps the UI thread in WaitFor until
 * every task has ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share tools/ beside the exe and the single form, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AMVComplex2.Tests
{
    /// <summary>
    /// Drives the real form by its own handlers, with the real tasks and the ffmpeg in tools/.
    /// </summary>
    public class JobsTests : IDisposable
    {
        /// <summary>
        /// The form's controls, fields and handlers are private, so every reflective lookup uses
        /// these flags.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// These are the files the tests write or delete: the constructor snapshots them and
        /// Dispose restores them.
        /// </summary>
        private static readonly string[] ToolFiles = { Paths.Settings, Paths.CustomPreset, Paths.Arguments, Paths.LogFile };

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test instance has a distinct
        /// folder. Outputs are asserted beside the clip, so they land here too.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "amvcomplex-" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, byte[]> savedTools = new Dictionary<string, byte[]>();
        private readonly List<AMVComplex> forms = new List<AMVComplex>();

        public JobsTests()
        {
            Directory.CreateDirectory(this.folder);
            foreach (string file in ToolFiles)
            {
                // Null marks a file that did not exist, so Dispose deletes it instead of writing
                // it back.
                this.savedTools[file] = File.Exists(file) ? File.ReadAllBytes(file) : null;
            }
        }

        public void Dispose()
        {
            // Forms are closed before the files are restored, because a form writes Paths.Settings
            // when it closes and that write must not outlast the restore.
            foreach (AMVComplex form in this.forms)
            {
                form.Close();
            }

            foreach (var saved in this.savedTools)
            {
                if (saved.Value != null)
                {
                    File.WriteAllBytes(saved.Key, saved.Value);
                }
                else if (File.Exists(saved.Key))
                {
                    File.Delete(saved.Key);
                }
            }

            // The recursive delete removes the clips and every output written beside them.
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void SavedProfileIsClampedAtStartAndWrittenAtClose()
        {
            // Seven is past the last profile, so the form shows the custom profile and writes "3"
            // when it closes. "abc" is not a number and falls to profile 0, and one Next then
            // saves "1".
            File.WriteAllText(Paths.Settings, "7");
            AMVComplex form = this.Open();
            Assert.Equal("пользовательские настройки", this.Label(form));
            form.Close();
            Assert.Equal("3", File.ReadAllText(Paths.Settings));

            File.WriteAllText(Paths.Settings, "abc");
            form = this.Open();
            Assert.Equal("amvnews.ru основная и превью", this.Label(form));
            Call(form, "BtnNextSettingsClick", form, EventArgs.Empty);
            form.Close();
            Assert.Equal("1", File.ReadAllText(Paths.Settings));
        }

        [Fact]
        public void ProfileButtonsWrapAroundAndShowEachProfile()
        {
            File.WriteAllText(Paths.Settings, "0");
            AMVComplex form = this.Open();
            // Prev from profile 0 wraps to profile 3. The four Nexts then go 0, 1, 2, 3, showing
            // each label once in that order.
            Call(form, "BtnPrevSettingsClick", form, EventArgs.Empty);
            Assert.Equal("пользовательские настройки", this.Label(form));

            var labels = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                Call(form, "BtnNextSettingsClick", form, EventArgs.Empty);
                labels.Add(this.Label(form));
            }

            Assert.Equal(new[] { "amvnews.ru основная и превью", "делюкс версия", "weltaren.ru основная и превью", "пользовательские настройки" }, labels);
        }

        [Fact]
        public void DroppedAndHandedOffVideosAreQueuedWhenTheyExist()
        {
            File.WriteAllText(Paths.Settings, "1");
            string first = this.MakeClip("first.mp4");
            string second = this.MakeClip("second.mp4");
            string third = this.MakeClip("third.mp4");
            string missing = Path.Combine(this.folder, "missing.mp4");
            AMVComplex form = this.Open();

            // Both a file-drop list and plain text are accepted. A path that does not exist is
            // dropped, and the other paths keep their order.
            this.Drop(form, new DataObject(DataFormats.FileDrop, new[] { first, missing }));
            this.Drop(form, new DataObject(DataFormats.Text, missing));
            this.Drop(form, new DataObject(DataFormats.Text, second));
            Assert.Equal(new[] { "first.mp4", "second.mp4" }, this.Tasks(form).Select(task => task.FileName));

            // A form closed by an earlier test may still poll tools/arguments once, within a second.
            Thread.Sleep(1100);
            // What a second start of the program writes for the running one.
            File.WriteAllLines(Paths.Arguments, new[] { missing, third }, Encoding.UTF8);
            // The running form polls the arguments file, queues only the paths that exist, and
            // deletes the file after reading it.
            this.WaitFor(() => this.Tasks(form).Count == 3, 10);
            Assert.Equal("third.mp4", this.Tasks(form)[2].FileName);
            Assert.False(File.Exists(Paths.Arguments));
        }

        [Fact]
        public void QueueRunsOneTaskAtATimeAndSkipsRemovedOnes()
        {
            File.WriteAllText(Paths.Settings, "1");
            File.Delete(Paths.LogFile);
            AMVComplex form = this.Open();
            foreach (string name in new[] { "a.mp4", "b.mp4", "c.mp4" })
            {
                Call(form, "AddFile", this.MakeClip(name));
            }

            List<BaseTask> tasks = this.Tasks(form);
            Assert.Equal(new[] { "a.mp4", "b.mp4", "c.mp4" }, tasks.Select(task => task.FileName));
            // Rows are sorted by Top, so index 2 is c.mp4. The task is still Waiting, so the row
            // kills it without asking, which leaves it in Error for the queue to skip. The local
            // tasks list still holds it.
            Call(this.Rows(form)[2], "BtnRemoveClick", null, EventArgs.Empty);
            Assert.Equal(2, this.Rows(form).Count);

            this.WaitFor(() =>
            {
                // This is checked at every poll, so two tasks running at once would fail the test
                // before the queue drains.
                Assert.True(tasks.Count(task => task.State == TaskState.InProcess) <= 1);
                return form.GetType().GetField("currentTask", Members).GetValue(form) == null;
            }, 60);
            Assert.Equal(TaskState.Finished, tasks[0].State);
            // The removed task never ran, so it has no output path and no c_deluxe.mp4 was
            // written.
            Assert.Equal(TaskState.Error, tasks[2].State);
            Assert.Null(tasks[2].FileOutputPath);
            Assert.False(File.Exists(Path.Combine(this.folder, "c_deluxe.mp4")));
            // The log was deleted before the form opened, so it holds only this run's outputs.
            string log = File.ReadAllText(Paths.LogFile);
            Assert.Contains("a_deluxe.mp4", log);
            Assert.Contains("b_deluxe.mp4", log);
        }

        [Fact]
        public void AmvnewsProfileWritesFullAndPreviewInThreePasses()
        {
            List<BaseTask> tasks = this.Encode("0", this.MakeClip("clip.mp4"), 2);
            Assert.True(File.Exists(Path.Combine(this.folder, "clip_full.mp4")));
            Assert.True(File.Exists(Path.Combine(this.folder, "clip_preview.mp4")));
            foreach (BaseTask task in tasks)
            {
                Assert.Equal(TaskState.Finished, task.State);
                // The passes run as 1, 3, 2. For example, positions 10, 40 and 90 for pass=1,
                // pass=3 and pass=2 satisfy the check.
                int pass1 = task.Log.IndexOf("pass=1", StringComparison.Ordinal);
                int pass3 = task.Log.IndexOf("pass=3", StringComparison.Ordinal);
                int pass2 = task.Log.IndexOf("pass=2", StringComparison.Ordinal);
                Assert.True(pass1 >= 0 && pass1 < pass3 && pass3 < pass2);
            }
        }

        [Fact]
        public void WeltarenProfileSnapsHighFrameRates()
        {
            // The input rate of 60000/1001 is about 59.94 fps, and the log shows it halved to
            // 29.970.
            List<BaseTask> tasks = this.Encode("2", this.MakeClip("clip.mp4", "64x48", "60000/1001"), 2);
            Assert.True(File.Exists(Path.Combine(this.folder, "clip_full.mp4")));
            Assert.True(File.Exists(Path.Combine(this.folder, "clip_preview.mp4")));
            foreach (BaseTask task in tasks)
            {
                Assert.Equal(TaskState.Finished, task.State);
                Assert.Contains(" -r 29.970 ", task.Log);
            }
        }

        [Fact]
        public void DeluxeProfileChoosesTheColorMatrixBySize()
        {
            BaseTask small = this.Encode("1", this.MakeClip("small.mp4"), 1)[0];
            // The matrix follows the frame size. The 64x48 clip logs bt601 and the 1280x720 clip
            // logs bt709.
            BaseTask large = this.Encode("1", this.MakeClip("large.mp4", "1280x720", "5"), 1)[0];
            Assert.Equal(TaskState.Finished, small.State);
            Assert.Equal(TaskState.Finished, large.State);
            Assert.True(File.Exists(Path.Combine(this.folder, "large_deluxe.mp4")));
            Assert.Contains("out_color_matrix=bt601", small.Log);
            Assert.Contains("out_color_matrix=bt709", large.Log);
        }

        [Fact]
        public void CustomProfileRunsEachPassOfThePreset()
        {
            // The first line is the pass count, followed by one ffmpeg argument line for each
            // pass.
            File.WriteAllText(Paths.CustomPreset, "2\n-y -c:v libx264 -x264opts pass=1 -b:v 500k -an\n-y -c:v libx264 -c:a libvo_aacenc -x264opts pass=2 -b:v 500k\n");
            string clip = this.MakeClip("clip.mp4");
            BaseTask task = this.Encode("3", clip, 1)[0];
            Assert.Equal(TaskState.Finished, task.State);
            Assert.True(File.Exists(Path.Combine(this.folder, "clip_custom.mp4")));

            // An output of 1 KB or less fails the pass: the task stops there and the file goes.
            File.WriteAllText(Paths.CustomPreset, "2\n-y -t 0 -an\n-y -an\n");
            // With -t 0 the first pass writes almost nothing. The task fails there, its output is
            // deleted, and the second pass's arguments never reach the log.
            task = this.Encode("3", clip, 1)[0];
            Assert.Equal(TaskState.Error, task.State);
            Assert.False(File.Exists(task.FileOutputPath));
            Assert.DoesNotContain("-y -an ", task.Log);
        }

        [Fact]
        public void OutputNamesNeverOverwrite()
        {
            string clip = Path.Combine(this.folder, "clip.avi");
            File.WriteAllText(Path.Combine(this.folder, "clip_full.mp4"), "");
            // clip.avi need not exist. The name takes the suffix and .mp4, and it gains _1, then
            // _2, while the candidate name is already taken.
            Assert.Equal(Path.Combine(this.folder, "clip_full_1.mp4"), Paths.GetNewMp4File(clip, "_full"));
            File.WriteAllText(Path.Combine(this.folder, "clip_full_1.mp4"), "");
            Assert.Equal(Path.Combine(this.folder, "clip_full_2.mp4"), Paths.GetNewMp4File(clip, "_full"));
        }

        [Fact]
        public void ClosingMidEncodeStopsFfmpegAndDeletesThePartialOutput()
        {
            // The realtime filter holds the encode to the clip's own pace.
            File.WriteAllText(Paths.CustomPreset, "1\n-y -vf realtime -c:v libx264 -an\n");
            File.WriteAllText(Paths.Settings, "3");
            string clip = this.MakeClip("long.mp4", "64x48", "25", 30);
            AMVComplex form = this.Open();
            Call(form, "AddFile", clip);
            BaseTask task = this.Tasks(form)[0];
            string output = Path.Combine(this.folder, "long_custom.mp4");
            this.WaitFor(() => task.Progress > 0 && File.Exists(output), 20);
            // The running ffmpeg is taken before the form closes, so the test can check that it
            // exited.
            var ffmpeg = (Process)typeof(BaseTask).GetField("CurrentProcess", Members).GetValue(task);

            // HasExited is read right after Close, so closing has to stop ffmpeg before it
            // returns.
            form.Close();
            Assert.True(ffmpeg.HasExited);
            Assert.False(File.Exists(output));
            Assert.Equal(TaskState.Error, task.State);
        }

        [Fact]
        public void LogOverFiveMebibytesIsDeletedAtStart()
        {
            // 5242881 is 5 × 1024 × 1024 + 1, one byte over 5 MiB.
            File.WriteAllBytes(Paths.LogFile, new byte[5242881]);
            this.Open();
            Assert.False(File.Exists(Paths.LogFile));
        }

        private static object Call(object target, string method, params object[] arguments)
        {
            // The lookup is by name alone, so each method called this way must not be overloaded.
            return target.GetType().GetMethod(method, Members).Invoke(target, arguments);
        }

        private AMVComplex Open()
        {
            var form = new AMVComplex();
            this.forms.Add(form);
            // Show returns at once, unlike ShowDialog, so the test keeps the thread and runs the
            // form's messages itself in WaitFor.
            form.Show();
            return form;
        }

        private string Label(AMVComplex form)
        {
            // The field name is spelled as the form declares it.
            return ((Label)form.GetType().GetField("lblSettinsName", Members).GetValue(form)).Text;
        }

        private void Drop(AMVComplex form, DataObject data)
        {
            // The handler is given the data with no key state and position 0,0, as if it were
            // dropped on the form.
            Call(form, "AmvComplexDragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        /// <summary>
        /// The rows of the form's list, top to bottom.
        /// </summary>
        private List<ProcessControl> Rows(AMVComplex form)
        {
            var panel = (Panel)form.GetType().GetField("panelProcesses", Members).GetValue(form);
            // Sorting by Top makes index 0 the top row, matching the queue order.
            return panel.Controls.OfType<ProcessControl>().OrderBy(row => row.Top).ToList();
        }

        private List<BaseTask> Tasks(AMVComplex form)
        {
            // Each row keeps its task in a private field, and this reads it with the same flags.
            return this.Rows(form).Select(row => (BaseTask)row.GetType().GetField("task", Members).GetValue(row)).ToList();
        }

        /// <summary>
        /// Adds the clip with the given saved profile and waits until its tasks are done.
        /// </summary>
        private List<BaseTask> Encode(string settings, string clip, int taskCount)
        {
            File.WriteAllText(Paths.Settings, settings);
            AMVComplex form = this.Open();
            Call(form, "AddFile", clip);
            List<BaseTask> tasks = this.Tasks(form);
            Assert.Equal(taskCount, tasks.Count);
            // The wait ends when every task is Finished or Error. A hung encode fails the test
            // after 120 seconds.
            this.WaitFor(() => tasks.All(task => task.State == TaskState.Finished || task.State == TaskState.Error), 120);
            return tasks;
        }

        private void WaitFor(Func<bool> condition, int seconds)
        {
            // The condition is tested before the deadline, so a condition that is already true
            // passes even if the time is up.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                // The test thread is the form's UI thread, so its timers and cross-thread updates
                // run only while events are pumped here.
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        private string MakeClip(string name, string size = "64x48", string rate = "25", int seconds = 1)
        {
            string path = Path.Combine(this.folder, name);
            // The invariant culture keeps the numbers in the arguments culture-neutral. The test
            // pattern gives the video and the sine wave gives audio of the same length, and the
            // yuv420p pixel format is set on the output.
            string arguments = string.Format(CultureInfo.InvariantCulture,
                "-v error -y -f lavfi -i testsrc=size={0}:rate={1}:duration={2} -f lavfi -i sine=duration={2} -shortest -pix_fmt yuv420p \"{3}\"", size, rate, seconds, path);
            using (Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", arguments) { UseShellExecute = false }))
            {
                // The clip is used only after ffmpeg exits. Its exit code is not checked, so a
                // failed clip shows up later in the test.
                ffmpeg.WaitForExit();
            }

            return path;
        }
    }
}
