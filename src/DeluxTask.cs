/*
 * Converts a source file into a "_deluxe" MP4 in a single ffmpeg run. The run uses
 * constant-quality x264 and 320k AAC audio instead of a bitrate chain. Convert follows the same
 * order as the other tasks: output name, state, StartFFmpegInfo, conversion, then a final output
 * check and the finished event.
 */
using System;

namespace AMVComplex2
{
    internal class DeluxTask : BaseTask
    {
        private const string Preset =
            "-y -pix_fmt yuv420p -preset veryslow -tune animation -c:v libx264 ";

        private const string AudioPreset = " -c:a libvo_aacenc -b:a 320k ";

        private const string Bt601Preset =
        " -vf scale=trunc(iw/2+0.5)*2:trunc(ih/2+0.5)*2:in_color_matrix=auto:out_color_matrix=bt601:in_range=auto:out_range=tv ";

        private const string Bt709Preset =
       " -vf scale=trunc(iw/2+0.5)*2:trunc(ih/2+0.5)*2:in_color_matrix=auto:out_color_matrix=bt709:in_range=auto:out_range=tv ";

        public DeluxTask(string file)
            : base(file)
        {
        }

        public override string Description
        {
            get { return "делюкс версия"; }
        }

        protected override void Convert()
        {
            // Имя получившегося файла
            var outputFile = Paths.GetNewMp4File(FilePath, "_deluxe");
            FileOutputPath = outputFile;

            State = TaskState.InProcess;

            StartFFmpegInfo();


            DoConvert(outputFile);
            if (State != TaskState.Error)
            {
                State = CheckFile(outputFile) ? TaskState.Finished : TaskState.Error;
            }
            InvokeTaskFinished(this);

        }

        protected void DoConvert(string outputFile)
        {
            // A single run, so the pass counter goes from 0 of 1.
            CountPass = 1;
            CurrentPass = 0;

            // Frames of at least 1028 × 720 get BT.709, and all others get BT.601.
            var preset = (VideoSize.Width >= 1028 && VideoSize.Height >= 720) ? Bt709Preset : Bt601Preset;

            // CRF 17 sets quality directly, so neither a first pass nor a derived bitrate is
            // needed.
            StartFFmpeg(Preset + preset + AudioPreset + " -x264opts aq-mode=2 -crf 17 ", outputFile);
        }

    }
}
