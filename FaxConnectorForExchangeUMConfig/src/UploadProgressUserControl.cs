/*
 * Lays out a 440 by 50 panel: an ellipsis-trimmed status label above a progress bar. Both controls
 * are internal so that other code can set their text and value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalriVia
{
    /// <summary>
    /// The progress panel of the Inspection Wizard: the step being done and a progress bar, both
    /// driven by Inspection. Hidden until Inspection.create shows it.
    /// </summary>
    internal class UploadProgressUserControl : UserControl
    {
        internal ProgressBar progressBar1;
        internal Label ProgressLabel;

        public UploadProgressUserControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.ProgressLabel = new Label();
            this.progressBar1 = new ProgressBar();
            base.SuspendLayout();
            this.ProgressLabel.AutoEllipsis = true;
            this.ProgressLabel.Location = new Point(0, 0);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new Size(440, 24);
            this.ProgressLabel.TabIndex = 0;
            this.ProgressLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.progressBar1.Location = new Point(0, 28);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(440, 20);
            this.progressBar1.TabIndex = 1;
            base.Controls.Add(this.progressBar1);
            base.Controls.Add(this.ProgressLabel);
            base.Name = "UploadProgressUserControl";
            base.Size = new Size(440, 50);
            base.ResumeLayout(false);
        }
    }
}
