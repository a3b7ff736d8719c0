/*
 * Converts a source file into the main MP4 version with three x264 runs of ffmpeg into one output
 * path. Convert picks a free "_full" name, sets the state and calls StartFFmpegInfo before
 * DoConvert. DoConvert chooses a colour matrix from the frame size, runs a fixed 2500k first pass,
 * then two passes at a rate derived from Bitrate and SsimDb. Audio appears only in the last run. A
 * failed output check marks the task as Error and stops the chain, and the finished event is
 * raised in every case.
 */
using System;

namespace AMVComplex2
{
    class AmvnewsStandartTask : BaseTask
    {
        private const string Preset =
            "-y -pix_fmt yuv420p -preset veryslow -tune animation -c:v libx264 ";

        private const string AudioPreset = " -c:a libvo_aacenc -b:a 256k ";

        /// <summary>
        /// Rounds each dimension to the nearest even number: a width of 853 gives trunc(426.5 +
        /// 0.5) × 2 = 854.
        /// </summary>
        private const string Bt601Preset =
            " -vf scale=trunc(iw/2+0.5)*2:trunc(ih/2+0.5)*2" +
            ":in_color_matrix=auto:out_color_matrix=bt601:in_range=auto:out_range=tv ";

        private const string Bt709Preset =
            " -vf scale=trunc(iw/2+0.5)*2:trunc(ih/2+0.5)*2" +
            ":in_color_matrix=auto:out_color_matrix=bt709:in_range=auto:out_range=tv ";

        /// <summary>
        /// Bounds in kbit/s for the derived bitrate.
        /// </summary>
        private const double MaxBitrate = 3000.0;
        private const double MinBitrate = 500.0;
        

        public AmvnewsStandartTask(string file)
            : base(file)
        {
        }

        public override string Description
        {
            get
            {
                return "amvnews.ru основная версия";
            }
        }

        protected override void Convert()
        {
            // Имя получившегося файла
            var outputFile = Paths.GetNewMp4File(FilePath, "_full");
            FileOutputPath = outputFile;

            State = TaskState.InProcess;

            StartFFmpegInfo();


            DoConvert(outputFile);
            // Finished needs both no Error from DoConvert and a final output check that passes.
            if (State != TaskState.Error)
            {
                State = CheckFile(outputFile) ? TaskState.Finished : TaskState.Error;
            }
            InvokeTaskFinished(this);

        }

        protected void DoConvert(string outputFile)
        {
            CountPass = 3;
            CurrentPass = 0;

            // A frame of at least 1028 × 720 uses BT.709, so 1280 × 720 gets BT.709, while 1024 ×
            // 768 fails the width test and gets BT.601. The same preset is reused in all three
            // runs.
            var preset = (VideoSize.Width >= 1028 && VideoSize.Height >= 720) ? Bt709Preset : Bt601Preset;
            // Pass 1 writes the x264 statistics at a fixed 2500k, with audio dropped by -an.
            StartFFmpeg(Preset + preset +
                        " -fastfirstpass 0 -x264opts"
                        + " ref=9:ssim=1:no-psy=1:qcomp=1:aq-mode=2:pass=1 "
                        + " -b:v 2500k -an",
                outputFile);
            if (!CheckFile(outputFile))
            {
                State = TaskState.Error;
                return;
            }

            // Конвертируем плавающую запятую в основной битрейт
            var calculatedBitrate = Bitrate*Math.Pow(1.125, (20 - SsimDb)/0.5);
            calculatedBitrate = Math.Min(calculatedBitrate,MaxBitrate);
            calculatedBitrate = Math.Max(calculatedBitrate,MinBitrate);

            // pass=3 reads and rewrites the statistics from the first run.
            const string arguments = " -x264opts"
                        + " ref=9:ssim=1:no-psy=1:qcomp=1:aq-mode=2:pass=3"
                        + " -b:v {0}k -an";
            
            CurrentPass = 1;

            StartFFmpeg(Preset + preset +
                string.Format(
                    arguments
                    //Формируем аргументы, вставляя рассчитанное значение битрейта в нашу строку
                    ,(int)calculatedBitrate),
                outputFile);


            if (!CheckFile(outputFile))
            {
                State = TaskState.Error;
                return;
            }

           // Конвертируем плавающую запятую в основной битрейт
            calculatedBitrate = Bitrate * Math.Pow(1.125, (20 - SsimDb) / 0.5);
            calculatedBitrate = Math.Min(calculatedBitrate, MaxBitrate);
            calculatedBitrate = Math.Max(calculatedBitrate, MinBitrate);


            CurrentPass = 2;
            // The final run (pass=2) reads the statistics and adds 256k AAC audio.
            StartFFmpeg(Preset + preset + AudioPreset + 
                string.Format(
                    
                    " -x264opts"
                        + " ref=9:qcomp=1:aq-mode=2:pass=2"
                        + " -b:v {0}k",
                    (int)calculatedBitrate),
                outputFile);
        }

    }
}
