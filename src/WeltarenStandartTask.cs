/*
 * Encodes with libx264 in three runs. The target bitrate of the second and third runs comes from
 * the bitrate and SSIM measured in the run before. The first two runs are video-only, and audio is
 * added only in the final run. Convert sets State to Error as soon as a run leaves no valid
 * output, and otherwise CheckFile on the final output decides.
 */
using System;
using System.Windows.Forms;

namespace AMVComplex2
{
    class WeltarenStandartTask : BaseTask
    {
        public WeltarenStandartTask(string file)
            : base(file)
        {
        }

        public override string Description
        {
            get { return "weltaren.ru основная версия"; }
        }

        protected override void Convert()
        {
            var outputFile = Paths.GetNewMp4File(FilePath, "_full");
            FileOutputPath = outputFile;

            State = TaskState.InProcess;
            StartFFmpegInfo();
            DoConvert(outputFile);

            if (State != TaskState.Error)
                State = CheckFile(outputFile) ? TaskState.Finished : TaskState.Error;

            InvokeTaskFinished(this);
        }

        private const string Preset = "-y -pix_fmt yuv420p -preset veryslow -tune animation -c:v libx264 ";
        private const string AudioPreset = " -c:a libvo_aacenc -b:a 256k ";
        private const string Bt601Preset = " -vf scale=trunc(iw/2+0.5)*2:trunc(ih/2+0.5)*2:in_color_matrix=auto:out_color_matrix=bt601:in_range=auto:out_range=tv ";
        private const string Bt709Preset = " -vf scale=trunc(iw/2+0.5)*2:trunc(ih/2+0.5)*2:in_color_matrix=auto:out_color_matrix=bt709:in_range=auto:out_range=tv ";
        private const double MaxBitrate = 2200;
        private const double MinBitrate = 350;

        protected void DoConvert(string outputFile)
        {
            string fps = "";
            // The output frame rate is forced only above 30.1 fps, using the snapped text from
            // ClampFramerate.
            if (this.FrameRate > 30.1f)
            {
                fps = String.Format(" -r {0} ", this.FrameRateClamped);
            }

            this.CountPass = 3;
            this.CurrentPass = 0;

            // Frames at least 1028 wide and 720 high get the BT.709 scale filter, and smaller
            // frames get BT.601. Both filters round each dimension up to an even number, so a
            // width of 853 becomes 854.
            var preset = (VideoSize.Width >= 1028 && VideoSize.Height >= 720) ? Bt709Preset : Bt601Preset;

            // The first run encodes at a fixed 1800k with ssim=1, so its summary lines give a
            // measured Bitrate and SsimDb.
            StartFFmpeg(Preset + preset + fps +  " -fastfirstpass 0 -x264opts ref=9:ssim=1:no-psy=1:qcomp=1:aq-mode=2:pass=1  -b:v 1800k -an", outputFile);
            if (!CheckFile(outputFile))
            {
                this.State = TaskState.Error;
                return;
            }
            // Each 0.5 dB of SSIM below 19 raises the rate by 12.5%. Example: 1000 kb/s measured
            // at 18 dB gives 1000 * 1.125^2, which is truncated to 1265, before clamping to the
            // 350 to 2200 range.
            var bitrate = Bitrate * Math.Pow(1.125, (19.0f - SsimDb) / 0.5);
            bitrate = Math.Min(bitrate, MaxBitrate);
            bitrate = Math.Max(bitrate, MinBitrate);

            this.CurrentPass = 1;
            // In x264, pass 3 reads the stats file and rewrites it, while the final pass 2 only
            // reads it.
            var settingsPass3 = String.Format(" -x264opts ref=9:ssim=1:no-psy=1:qcomp=1:aq-mode=2:pass=3 -b:v {0}k -an", (int)bitrate);
            StartFFmpeg(Preset + preset + fps + settingsPass3, outputFile);

            if (!CheckFile(outputFile))
            {
                this.State = TaskState.Error;
                return;
            }


            // Recomputed from the second run's summary lines, because that run also had ssim=1
            // enabled.
            bitrate = Bitrate * Math.Pow(1.125, (19.0f - SsimDb) / 0.5);
            bitrate = Math.Min(bitrate, MaxBitrate);
            bitrate = Math.Max(bitrate, MinBitrate);
            CurrentPass = 2;
            var settingsPass2 = String.Format(" -x264opts ref=9:qcomp=1:aq-mode=2:pass=2 -b:v {0}k", (int)bitrate);
            StartFFmpeg(Preset + preset + AudioPreset + fps + settingsPass2, outputFile);
        }
    }
}
