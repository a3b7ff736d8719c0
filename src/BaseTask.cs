/*
 * Converts one input file by running ffmpeg as a child process on a worker thread and parsing its
 * stderr for duration, stream properties, progress, bitrate and SSIM. Start launches Convert on a
 * new thread. Convert first calls StartFFmpegInfo to fill TotalTime, VideoSize, FrameRate and
 * HasAudio, then makes one or more StartFFmpeg runs, lets CheckFile decide State, and raises
 * TaskFinished. Subclasses override Convert and set CountPass and CurrentPass before each run, so
 * that Progress covers all passes. Kill stops the worker and the running process and deletes the
 * output.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace AMVComplex2
{
    public class BaseTask
    {
        #region Vars
        protected readonly string FilePath;

        /// <summary>
        /// StartFFmpeg and StartFFmpegInfo set this to whichever ffmpeg process is running, so that
        /// Kill can terminate it.
        /// </summary>
        protected Process CurrentProcess;
        /// <summary>
        /// Zero-based index of the run in progress. CheckCodingProgress combines it with CountPass
        /// to place one run's percentage inside the overall Progress.
        /// </summary>
        protected int CurrentPass;
        protected int CountPass;

        /// <summary>
        /// Collects the ffmpeg command lines, every stderr line of the encoding runs, caught
        /// exception messages and the elapsed time. Log exposes its contents.
        /// </summary>
        private readonly StringBuilder log = new StringBuilder();

        /// <summary>
        /// Input duration in seconds, parsed during the info run. Each run's percentage is measured
        /// against it.
        /// </summary>
        protected float TotalTime;
        protected bool HasAudio;
        
        protected float FrameRate;
        /// <summary>
        /// FrameRate as invariant-culture text, snapped to a standard rate by ClampFramerate when
        /// it is above 30.
        /// </summary>
        protected string FrameRateClamped;

        protected Size VideoSize;
        /// <summary>
        /// Average bitrate and SSIM in dB, read from the encoder summary lines of the latest
        /// encoding run. Later passes use them to size their target bitrate.
        /// </summary>
        protected float Bitrate;

        private Thread convertThread;
        protected float SsimDb;
        private float passPercentage;
        private DateTime startTime;
        #endregion


        public BaseTask(string file)
        {
            FilePath = file;
            State = TaskState.Waiting;
            Progress = 0f;
        }

        #region Interface

        public TaskState State { get; protected set; }
        public float Progress { get; private set; }

        public string FileInputPath
        {
            get { return FilePath; }
        }

        public string FileOutputPath { get; protected set; }
        public virtual string Description
        {
            get { return "base"; }
        }
        public string FileName
        {
            get { return Path.GetFileName(this.FilePath); }
        }
        public string Log { get { return log.ToString(); } }

        #endregion

        #region TaskFinished
        public event Action<BaseTask> TaskFinished;
        public void InvokeTaskFinished(BaseTask obj)
        {
            // Records the time elapsed since Start before notifying listeners.
            log.AppendFormat("{0}", DateTime.Now - startTime);
            // Copying the delegate before the null check stops an unsubscribe on another thread
            // from clearing it between the check and the call.
            Action<BaseTask> handler = TaskFinished;
            if (handler != null) handler(obj);
        }
        #endregion

        public void Start()
        {
            startTime = DateTime.Now;
            // Convert runs on this new thread, so the ffmpeg waits, the State changes and the
            // TaskFinished raised by Convert all happen away from the caller's thread.
            convertThread = new Thread(this.Convert);
            convertThread.Start();
        }

        /// <summary>
        /// Whether or not a conversion was running, Kill ends with State set to Error and raises
        /// TaskFinished. Exceptions from stopping, killing or deleting are only logged.
        /// </summary>
        public void Kill()
        {
            try
            {
                if (convertThread != null && convertThread.IsAlive)
                {
                    convertThread.Abort();
                    // Waits at most one second for the thread before ending the ffmpeg process it
                    // may have been waiting on.
                    convertThread.Join(1000);
                    if (CurrentProcess != null)
                    {
                        CurrentProcess.Kill();
                        CurrentProcess.WaitForExit();
                    }

                    if (File.Exists(FileOutputPath)) File.Delete(FileOutputPath);
                }
            }
            catch (Exception e)
            {
                log.AppendLine(e.Message);
            }

            State = TaskState.Error;
            InvokeTaskFinished(this);
        }

        protected virtual void Convert()
        {
            // The default conversion is a single run: -y lets ffmpeg overwrite an existing output
            // file, and CountPass is 1.
            var outputFile = Paths.GetNewMp4File(FilePath, "_base");
            FileOutputPath = outputFile;

            State = TaskState.InProcess;
            // This must come before encoding, because the info run sets TotalTime, which the
            // progress calculation divides by.
            StartFFmpegInfo();

            CountPass = 1;
            CurrentPass = 0;
            StartFFmpeg("-y -c:v libx264 -c:a libvo_aacenc", outputFile);
            State = CheckFile(outputFile) ? TaskState.Finished : TaskState.Error;

            InvokeTaskFinished(this);
        }

        /// <summary>
        /// Output of 1024 bytes or less counts as a failure and is deleted, so any later CheckFile
        /// on the same path also returns false.
        /// </summary>
        protected bool CheckFile(string file)
        {
            if (File.Exists(file))
            {
                if(new FileInfo(file).Length > 1024) // удаляем файлы-ошибки весом менее 1 Кб
                    return true;
                else
                    File.Delete(file);
            }
            return false;
        }

        protected void StartFFmpeg(string settings, string outputFile)
        {
            string ffmpegTool = Paths.ToolFFmpeg;
            string ext = Path.GetExtension(FilePath);
            // Input with the .avs extension is run with ToolFFmpeg32 instead of ToolFFmpeg.
            if (ext != null && ext.ToLower() == ".avs")
            {
                ffmpegTool = Paths.ToolFFmpeg32;
            }

            // The settings sit between the wrapped input and output paths, so they apply to the
            // output. Only stderr is redirected, because ffmpeg writes its progress and summaries
            // there.
            var startInfo = new ProcessStartInfo
            {
                FileName = ffmpegTool,
                Arguments = string.Format("-i {0} {1} {2}", Paths.Wrap(FilePath), settings, Paths.Wrap(outputFile)),
                WorkingDirectory = Paths.ToolsDirectory,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true
            };

            log.AppendLine(startInfo.Arguments);

            var tempProcess = new Process { StartInfo = startInfo };
            tempProcess.ErrorDataReceived += this.OnErrorDataReceived;
            this.CurrentProcess = tempProcess;
            tempProcess.Start();
            // Stderr is read asynchronously while WaitForExit blocks, so the worker stays in this
            // method until ffmpeg exits. OnErrorDataReceived handles each line as it arrives.
            tempProcess.BeginErrorReadLine();
            tempProcess.WaitForExit();
        }

        /// <summary>
        /// Runs ffmpeg with an input and no output. ffmpeg prints the stream info to stderr and
        /// exits, and OnInfoDataReceived parses those lines without logging them.
        /// </summary>
        protected void StartFFmpegInfo()
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = Paths.ToolFFmpeg32,
                Arguments = string.Format("-i {0}", Paths.Wrap(FilePath)),
                WorkingDirectory = Paths.ToolsDirectory,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true
            };

            var tempProcess = new Process { StartInfo = startInfo };
            tempProcess.ErrorDataReceived += this.OnInfoDataReceived;
            this.CurrentProcess = tempProcess;
            tempProcess.Start();
            tempProcess.BeginErrorReadLine();
            tempProcess.WaitForExit();
        }

        private void OnInfoDataReceived(object sender, DataReceivedEventArgs e)
        {
            // HasAudio is only ever set to true here and is never reset.
            if (e.Data != null && e.Data.Length > 5)
            {
                if (e.Data.Contains("Audio:"))
                    this.HasAudio = true;
            }

            CheckVideoSizeAndFramerate(e);
            CheckVideoTime(e);
        }

        private void CheckVideoSizeAndFramerate(DataReceivedEventArgs e)
        {
            try
            {
                // get VideoSize
                if (e.Data != null && e.Data.Length > 5 && e.Data.Contains("Video:"))
                {
                    // Example: "Stream #0:0: Video: h264, yuv420p, 1920x1080 [SAR 1:1], 23.98 fps"
                    // splits on commas. Field 2 holds the "x", and its first token gives 1920 by
                    // 1080. The first field from index 3 onward that mentions fps or tbr gives
                    // 23.98.
                    var fields = e.Data.Split(',');
                    for (int i = 2; i < fields.Length && i < 4; i++)
                    {
                        if (fields[i].Contains("x"))
                        {
                            var size = fields[i].Trim().Split(' ')[0].Split('x');
                            this.VideoSize.Width = int.Parse(size[0]);
                            this.VideoSize.Height = int.Parse(size[1]);
                        }
                    }

                    for (int i = 3; i < fields.Length; i++)
                    {
                        if (fields[i].Contains("fps") || fields[i].Contains("tbr"))
                        {
                            this.FrameRate = float.Parse(fields[i].Trim().Split(' ')[0], CultureInfo.InvariantCulture);
                            this.FrameRateClamped = ClampFramerate(FrameRate);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A parse failure falls back to 1280x720, which selects the BT.709 branch in
                // WeltarenStandartTask. FrameRate keeps its previous value.
                VideoSize = new Size(1280, 720);
            }
        }

        /// <summary>
        /// Rates up to 30 are returned as they are. Above 30, the rate is rounded to the nearest
        /// multiple of each candidate, and the candidate with the smallest gap wins, with ties
        /// going to the earlier one. Example: 59.94 has a gap of 0.06 for 30 and 0 for 29.97, so
        /// "29.970" is returned.
        /// </summary>
        private string ClampFramerate(float frameRate)
        {
            string newFramerate = String.Format(CultureInfo.InvariantCulture, "{0}", frameRate);
            if (frameRate > 30.0f)
            {
                double[] rates = { 30, 29.97, 25, 24, 23.976 };
                string[] rateTexts = { "30", "29.970", "25", "24", "23.976" };

                // Starting from frameRate ensures the first candidate is accepted, because every
                // gap is at most half a candidate rate, which is 15 or less.
                double lastOffset = frameRate;
                int index = 0;
                for (int i = 0; i < rates.Length; i++)
                {
                    double curOffset = Math.Abs(frameRate - (Math.Floor((frameRate / rates[i]) + 0.5) * rates[i]));
                    if (curOffset < lastOffset)
                    {
                        lastOffset = curOffset;
                        index = i;
                    }
                }

                newFramerate = rateTexts[index];
            }

            return newFramerate;
        }


        private void CheckVideoTime(DataReceivedEventArgs e)
        {
            try
            {
                // get Duration: 00:04:38.42
                if (e.Data != null && e.Data.Length > 5 && e.Data.Contains("Duration:"))
                {
                    // The first colon on the line follows "Duration", so the fixed offsets read
                    // hours, minutes, seconds and hundredths. Example: 00:04:38.42 gives 38 + 4*60
                    // + 0.42 = 278.42 seconds.
                    var sep = e.Data.IndexOf(':');
                    int hours = int.Parse(e.Data.Substring(sep + 2, 2));
                    int min = int.Parse(e.Data.Substring(sep + 5, 2));
                    int sec = int.Parse(e.Data.Substring(sep + 8, 2));
                    int mill = int.Parse(e.Data.Substring(sep + 11, 2));

                    /*total sec*/
                    TotalTime = sec + (min + hours * 60) * 60 + mill * 0.01f;
                }
            }
            catch (Exception)
            {
                // If the duration cannot be parsed, progress is measured against 300 seconds
                // instead.
                TotalTime = 300;
            }
        }

        /// <summary>
        /// Handles every stderr line of an encoding run. Each parser checks for its own line shape,
        /// and then the line is added to the log.
        /// </summary>
        private void OnErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
           this.CheckCodingProgress(e.Data);
           this.CheckSsimDb(e.Data);
           this.CheckBitrate(e.Data);
            
            log.AppendLine(e.Data);
        }

        private void CheckCodingProgress(string data)
        {
            if (data != null && data.Length > 5)
            {
                // Progress lines start with "frame=" and carry "time=HH:MM:SS.cc", which is read
                // at fixed offsets after "time=".
                if (data[0] == 'f' && data.Contains("time=")) // "frame="
                {
                    try
                    {
                        var sep = data.IndexOf("time=", StringComparison.InvariantCulture);
                        int hours = int.Parse(data.Substring(sep + 5, 2));
                        int min = int.Parse(data.Substring(sep + 8, 2));
                        int sec = int.Parse(data.Substring(sep + 11, 2));
                        int mill = int.Parse(data.Substring(sep + 14, 2));
                        float totalSec = sec + (min + hours * 60) * 60 + mill * 0.01f;

                        passPercentage = totalSec * 100.0f / this.TotalTime;
                        // Example: with CountPass 3, CurrentPass 1 and the run half done, Progress
                        // is 100/3 + 50/3 = 50.
                        this.Progress = this.CurrentPass * 100.0f / this.CountPass +
                                        this.passPercentage / this.CountPass;
                    }
                    catch (Exception e)
                    {
                        log.AppendLine(e.Message);
                    }
                }
            }
        }

        private void CheckSsimDb(string data)
        {
            if (data != null && data.Length > 5)
            {
                if (data[0] == '[')
                {
                    if (data.Contains("SSIM Mean Y:"))
                    {
                        // Reads the dB value between '(' and "db)" on the encoder's SSIM summary
                        // line. A line that does not parse is logged and SsimDb keeps its value.
                        try
                        {
                            var sep = data.IndexOf("(", StringComparison.InvariantCulture);
                            var sepEnd = data.IndexOf("db)", sep, StringComparison.InvariantCulture);
                            var val = data.Substring(sep + 1, sepEnd - sep - 1);
                            this.SsimDb = float.Parse(val, CultureInfo.InvariantCulture);
                        }
                        catch (Exception e)
                        {
                            log.AppendLine(e.Message);
                        }
                    }
                }
            }
        }

        private void CheckBitrate(string data)
        {
            if (data != null && data.Length > 5)
            {
                if (data[0] == '[')
                {
                    if (data.Contains("kb/s:"))
                    {
                        // On a bracketed encoder summary line, everything after "kb/s:" is parsed
                        // as the average bitrate.
                        var sepStart = data.IndexOf("kb/s:", StringComparison.InvariantCulture);
                        var val = data.Substring(sepStart + 5);
                        this.Bitrate = float.Parse(val, CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }
}
