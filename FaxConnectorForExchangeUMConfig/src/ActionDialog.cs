using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalriVia
{
    /// <summary>
    /// Modal progress dialog that runs a step sequence: once shown it calls
    /// getNextAction.get_next_message(action_index), shows the returned text, moves action_index
    /// on by one and calls again, until the text is null; then it closes. So action_index ends
    /// above zero when at least one step ran; a step may set it to -1 to report an error.
    /// </summary>
    class ActionDialog : Form
    {
        internal interface GetNextAction
        {
            string get_next_message(int action_index);
        }

        protected GetNextAction getNextAction;
        internal int action_index;

        private Label MessageLabel;
        private ProgressBar ActionProgressBar;
        private Timer StepTimer;

        /// <summary>
        /// ga may be null when a derived class sets getNextAction itself; the interface is not
        /// called before the dialog is shown.
        /// </summary>
        public ActionDialog(GetNextAction ga, int action_index)
        {
            this.getNextAction = ga;
            this.action_index = action_index;

            MessageLabel = new Label();
            MessageLabel.Location = new Point(16, 16);
            MessageLabel.Size = new Size(348, 36);
            MessageLabel.Text = String.Empty;
            ActionProgressBar = new ProgressBar();
            ActionProgressBar.Location = new Point(16, 58);
            ActionProgressBar.Size = new Size(348, 18);
            ActionProgressBar.Style = ProgressBarStyle.Marquee;

            Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ClientSize = new Size(380, 92);
            Controls.Add(MessageLabel);
            Controls.Add(ActionProgressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Setup";

            StepTimer = new Timer();
            StepTimer.Interval = 100;
            StepTimer.Tick += new EventHandler(StepTimer_Tick);
            Shown += new EventHandler(ActionDialog_Shown);
        }

        private void ActionDialog_Shown(object sender, EventArgs e)
        {
            StepTimer.Start();
        }

        /// <summary>
        /// One step per tick: the message loop runs between steps, so the window shows and the
        /// text paints before the next step blocks.
        /// </summary>
        private void StepTimer_Tick(object sender, EventArgs e)
        {
            StepTimer.Stop();
            string msg = getNextAction.get_next_message(action_index);
            if (msg == null)
            {
                Close();
                return;
            }
            MessageLabel.Text = msg;
            ++action_index;
            StepTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StepTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
