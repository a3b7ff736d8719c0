/*
 * Runs a user-defined list of ffmpeg passes read from the custom preset file, passing each one to
 * StartFFmpeg with the same output path. Convert loads the preset and runs the info pass and the
 * encoding passes only if at least one pass was read. A failed pass sets State to Error. Otherwise
 * the final CheckFile decides, and with no passes it decides by the output path alone.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace AMVComplex2
{
    class CustomTask : BaseTask
    {
        private string[] ffmpegPasses;

        public CustomTask(string file)
            : base(file)
        {
        }

        public override string Description
        {
            get { return "пользовательские настройки"; }
        }

        protected override void Convert()
        {
            var outputFile = Paths.GetNewMp4File(FilePath, "_custom");
            this.FileOutputPath = outputFile;

            LoadCustomSettings();
           
            if(ffmpegPasses != null && ffmpegPasses.Length > 0)
            {
                State = TaskState.InProcess;
                StartFFmpegInfo();
                DoConvert(outputFile);
            }

            if (State != TaskState.Error)
                State = CheckFile(outputFile) ? TaskState.Finished : TaskState.Error;

            InvokeTaskFinished(this);
        }

        /// <summary>
        /// The first line holds the pass count, and each following line holds one pass's ffmpeg
        /// settings. Lines past the count are ignored, and missing lines leave null entries. A
        /// missing or unreadable preset shows a message box from the worker thread and can leave
        /// ffmpegPasses null.
        /// </summary>
        private void LoadCustomSettings()
        {
            if (File.Exists(Paths.CustomPreset))
            {
                using (TextReader tr = new StreamReader(Paths.CustomPreset))
                {
                    try
                    {
                        var line = tr.ReadLine();
                        if (line != null)
                        {
                            var countPasses = Int32.Parse(line.Trim());
                            ffmpegPasses = new string[countPasses];
                        }

                        for (int i = 0; i < ffmpegPasses.Length; i++)
                        {
                            var str = tr.ReadLine();
                            if (str != null)
                                ffmpegPasses[i] = str.Trim();
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(Properties.Resources.ErrorMessagePresetWrong, Properties.Resources.TitleErrorPreset);
                    }
                }
            }
            else
            {
                MessageBox.Show(Properties.Resources.ErrorMessagePresetNotExist, Properties.Resources.TitleError, MessageBoxButtons.OK);
            }
        }
        
        protected void DoConvert(string outputFile)
        {
            // CurrentPass is set before each run so that Progress advances pass by pass. The loop
            // stops at the first pass whose output fails CheckFile.
            this.CountPass = ffmpegPasses.Length;

            for (int i = 0; i < CountPass; i++)
            {
                CurrentPass = i;
                StartFFmpeg(ffmpegPasses[i], outputFile);
                if (!CheckFile(outputFile))
                {
                    this.State = TaskState.Error;
                    return;
                }
            }
        }
    }
}
