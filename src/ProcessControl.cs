using System;
using System.Windows.Forms;
using AMVComplex2.Properties;

namespace AMVComplex2
{
    /// <summary>
    /// The row of the queue list that shows one task, its state and progress.
    /// </summary>
    public partial class ProcessControl : UserControl
    {
        private BaseTask task;

        public ProcessControl()
        {
            this.InitializeComponent();
        }

        public void SetTask(BaseTask task)
        {
            this.task = task;
            this.lblFileName.Text = task.FileName;
            this.lblDescription.Text = task.Description;
            this.UpdateState();
            // BaseTask raises nothing but TaskFinished, from its own thread, so State and Progress
            // are read on the UI thread by the timer.
            this.timerUpdate.Start();
        }

        private void TimerUpdateTick(object sender, EventArgs e)
        {
            this.UpdateState();
        }

        private void UpdateState()
        {
            // Progress is infinite or NaN while the duration is unknown, and may pass 100.
            float progress = this.task.Progress;
            if (float.IsNaN(progress) || float.IsInfinity(progress))
            {
                progress = 0;
            }
            this.progressBar.Value = (int)Math.Max(0, Math.Min(100, progress));

            switch (this.task.State)
            {
                case TaskState.Waiting:
                    this.lblState.Text = Resources.TaskStateWaiting;
                    break;
                case TaskState.InProcess:
                    this.lblState.Text = this.progressBar.Value > 0 ? this.progressBar.Value + "%" : Resources.TaskStatePreparing + Resources.ThreeDots;
                    break;
                case TaskState.Muxing:
                    this.lblState.Text = Resources.TaskStateMuxing + Resources.ThreeDots;
                    break;
                case TaskState.Finished:
                    this.progressBar.Value = 100;
                    this.lblState.Text = Resources.TaskStateFinished;
                    break;
                case TaskState.Error:
                    this.lblState.Text = Resources.TaskStateError;
                    break;
            }
        }

        private void BtnRemoveClick(object sender, EventArgs e)
        {
            // A finished or failed task is not killed, as each Kill raises TaskFinished again.
            if (this.task.State == TaskState.InProcess || this.task.State == TaskState.Muxing)
            {
                if (MessageBox.Show(Resources.MessageRemoveTaskInProgress, Resources.MessageTitleRemoveTask, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }

                this.task.Kill();
            }
            else if (this.task.State == TaskState.Waiting)
            {
                // The killed task is in Error, so the queue passes it over.
                this.task.Kill();
            }

            this.Parent.Controls.Remove(this);
            this.Dispose();
        }
    }
}
