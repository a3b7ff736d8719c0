/*
 * Converts a source file into a small preview MP4 with three x264 runs of ffmpeg into one output
 * path, and only the third run adds audio. Convert picks a free output name, sets the state and
 * calls StartFFmpegInfo before DoConvert. The first pass of DoConvert encodes at a fixed rate. The
 * later passes use a bitrate derived from the inherited Bitrate and SsimDb values. A failed
 * CheckFile after any run marks the task as Error and stops the chain, and the finished event is
 * raised in every case.
 */
using System;

namespace AMVComplex2
{
    internal class AmvnewsPreviewTask : BaseTask
    {
        private const string Preset =
            "-y -pix_fmt yuv420p -preset veryslow -tune animation -c:v libx264 ";

        private const string AudioPreset = " -c:a libvo_aacenc -b:a 64k ";

        /// <summary>
        /// Fixes the width at 480 and rounds the height to the nearest multiple of 16. At aspect
        /// 16/9, 480/1.778 = 270, and 270/16 + 0.5 = 17.375, truncated to 17, gives 272.
        /// </summary>
        private const string Bt601Preset =
            " -vf scale=480:trunc(ow/a/16+0.5)*16:flags=spline" +
            ":in_color_matrix=auto:out_color_matrix=bt601:in_range=auto:out_range=tv ";

        /// <summary>
        /// Bounds in kbit/s for the derived bitrate, the same unit as the -b:v values built below.
        /// </summary>
        private const double MaxBitrate = 480.0;
        private const double MinBitrate = 80.0;

        public AmvnewsPreviewTask(string file)
            : base(file)
        {
        }

        public override string Description
        {
            get { return "amvnews.ru превью версия"; }
        }

        protected override void Convert()
        {
            // Имя получившегося файла
            var outputFile = Paths.GetNewMp4File(FilePath, "_preview");
            FileOutputPath = outputFile;

            State = TaskState.InProcess;

            StartFFmpegInfo();

            DoConvert(outputFile);
            // Finished needs two things: DoConvert set no Error, and a final check of the output
            // passes.
            if (State != TaskState.Error)
            {
                State = CheckFile(outputFile) ? TaskState.Finished : TaskState.Error;
            }
            InvokeTaskFinished(this);
        }

        protected void DoConvert(string outputFile)
        {
            // Rates above 30.1 are passed as -r with FrameRateClamped. At or below 30.1 no -r is
            // added, so ffmpeg keeps the source rate.
            var frameRateArgs = FrameRate > 30.1f ? string.Format(" -r {0} ", FrameRateClamped) : "";

            CountPass = 3;
            CurrentPass = 0;
            // x264 pass 1 writes the statistics that the later passes read. Audio is dropped with
            // -an until the last run.
            var arguments1 = Preset + Bt601Preset + frameRateArgs
                        + " -fastfirstpass 0 -x264opts"
                        + " ref=6:ssim=1:no-psy=1:qcomp=1:aq-mode=2:pass=1 "
                        + " -b:v 400k -an";

            StartFFmpeg(arguments1, outputFile);

            if (!CheckFile(outputFile))
            {
                State = TaskState.Error;
                return;
            }

            // Конвертируем плавающую запятую в основной битрейт
            var calculatedBitrate = Bitrate*Math.Pow(1.125, (18 - SsimDb)/0.5);
            calculatedBitrate = Math.Min(calculatedBitrate, MaxBitrate);
            calculatedBitrate = Math.Max(calculatedBitrate, MinBitrate);


            // pass=3 both reads and rewrites the statistics, so the final run works from refined
            // data.
            var arguments2 = Preset + Bt601Preset + frameRateArgs
                        + " -x264opts"
                        + " ref=6:ssim=1:no-psy=1:qcomp=1:aq-mode=2:pass=3"
                        + " -b:v {0}k -an";


            CurrentPass = 1;

            // The rate is truncated to an int before it is put into the "{0}k" placeholder.
            StartFFmpeg(
                string.Format(
                    arguments2

                    //Формируем аргументы, вставляя рассчитанное значение битрейта в нашу строку
                    , (int)calculatedBitrate),
                outputFile);


            if (!CheckFile(outputFile))
            {
                State = TaskState.Error;
                return;
            }

            // Конвертируем плавающую запятую в основной битрейт
            calculatedBitrate = Bitrate * Math.Pow(1.125, (18 - SsimDb) / 0.5);
            calculatedBitrate = Math.Min(calculatedBitrate, MaxBitrate);
            calculatedBitrate = Math.Max(calculatedBitrate, MinBitrate);


            // This final run uses pass=2, which reads the statistics without writing them, and it
            // adds 64k AAC audio.
            var arguments3 = Preset + Bt601Preset
                        + AudioPreset + frameRateArgs
                        + " -x264opts ref=6:qcomp=1:aq-mode=2:pass=2"
                        + " -b:v {0}k";

            CurrentPass = 2;
            StartFFmpeg(
                string.Format(
                    arguments3
                    //Формируем аргументы, вставляя рассчитанное значение битрейта в нашу строку
                    , (int)calculatedBitrate),
                outputFile);
        }
    }
}
