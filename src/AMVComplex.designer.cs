namespace AMVComplex2 {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Представляет главную форму программы.
    /// </summary>
    partial class AMVComplex {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnPrevSettings;
        private System.Windows.Forms.Button btnNextSettings;
        private System.Windows.Forms.Label lblSettinsName;
        private System.Windows.Forms.Panel panelProcesses;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.OpenFileDialog openVideoDialog;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        void InitializeComponent() {
            this.btnPrevSettings = new System.Windows.Forms.Button();
            this.btnNextSettings = new System.Windows.Forms.Button();
            this.lblSettinsName = new System.Windows.Forms.Label();
            this.panelProcesses = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.openVideoDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            //
            // btnPrevSettings
            //
            this.btnPrevSettings.AutoSize = true;
            this.btnPrevSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnPrevSettings.BackColor = System.Drawing.Color.Transparent;
            this.btnPrevSettings.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnPrevSettings.FlatAppearance.BorderSize = 0;
            this.btnPrevSettings.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnPrevSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPrevSettings.Location = new System.Drawing.Point(12, 12);
            this.btnPrevSettings.Name = "btnPrevSettings";
            this.btnPrevSettings.Size = new System.Drawing.Size(28, 30);
            this.btnPrevSettings.TabIndex = 0;
            this.btnPrevSettings.Text = "<";
            this.btnPrevSettings.UseVisualStyleBackColor = false;
            this.btnPrevSettings.Click += new System.EventHandler(this.BtnPrevSettingsClick);
            //
            // btnNextSettings
            //
            this.btnNextSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNextSettings.AutoSize = true;
            this.btnNextSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnNextSettings.BackColor = System.Drawing.Color.Transparent;
            this.btnNextSettings.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnNextSettings.FlatAppearance.BorderSize = 0;
            this.btnNextSettings.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this.btnNextSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNextSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnNextSettings.Location = new System.Drawing.Point(414, 12);
            this.btnNextSettings.Name = "btnNextSettings";
            this.btnNextSettings.Size = new System.Drawing.Size(28, 30);
            this.btnNextSettings.TabIndex = 1;
            this.btnNextSettings.Text = ">";
            this.btnNextSettings.UseVisualStyleBackColor = false;
            this.btnNextSettings.Click += new System.EventHandler(this.BtnNextSettingsClick);
            //
            // lblSettinsName
            //
            this.lblSettinsName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSettinsName.BackColor = System.Drawing.Color.Transparent;
            this.lblSettinsName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblSettinsName.Location = new System.Drawing.Point(46, 17);
            this.lblSettinsName.Name = "lblSettinsName";
            this.lblSettinsName.Size = new System.Drawing.Size(362, 23);
            this.lblSettinsName.TabIndex = 2;
            this.lblSettinsName.Text = "amvnews.ru основная и превью";
            this.lblSettinsName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // panelProcesses
            //
            this.panelProcesses.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelProcesses.AutoScroll = true;
            this.panelProcesses.BackColor = System.Drawing.Color.Transparent;
            this.panelProcesses.Location = new System.Drawing.Point(13, 60);
            this.panelProcesses.Name = "panelProcesses";
            this.panelProcesses.Size = new System.Drawing.Size(429, 291);
            this.panelProcesses.TabIndex = 3;
            this.panelProcesses.Click += new System.EventHandler(this.AMVComplexClick);
            //
            // label1
            //
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.ForeColor = System.Drawing.Color.Gray;
            this.label1.Location = new System.Drawing.Point(0, 354);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(454, 30);
            this.label1.TabIndex = 4;
            this.label1.Text = "перетащите файлы или кликните для выбора";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label1.Click += new System.EventHandler(this.AMVComplexClick);
            //
            // openVideoDialog
            //
            this.openVideoDialog.Filter = "Видео файлы (*.avi, *.avs, *.mov, *.mp4, *.mkv)|*.avi;*.avs;*.mov;*.mp4;*.mkv|Все файлы (*.*)" +
    "|*.*";
            this.openVideoDialog.Multiselect = true;
            this.openVideoDialog.RestoreDirectory = true;
            //
            // AMVComplex
            //
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(454, 384);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panelProcesses);
            this.Controls.Add(this.lblSettinsName);
            this.Controls.Add(this.btnNextSettings);
            this.Controls.Add(this.btnPrevSettings);
            this.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(460, 400);
            this.Name = "AMVComplex";
            this.Text = "AMVComplex";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AMVComplexFormClosing);
            this.Click += new System.EventHandler(this.AMVComplexClick);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.AmvComplexDragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.AmvComplexDragEnter);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
