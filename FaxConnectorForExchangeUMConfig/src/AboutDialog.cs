/*
 * Builds a fixed-size About box entirely in code: the form's icon is shown as a picture, the title
 * repeats in bold beside it, the content wraps below the title, and one OK button closes it. Each
 * control is placed from the bounds of the controls positioned before it, so the order in which
 * they are created and placed matters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalriVia
{
    /// <summary>
    /// The About box: the title (also in bold above the text) and the content, closed by OK.
    /// </summary>
    internal class AboutDialog : Form
    {
        public AboutDialog(string title, string content)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);
            Icon = TalriVia.Properties.Resources.FaxMachine;

            PictureBox icon_box = new PictureBox();
            icon_box.Image = Icon.ToBitmap();
            icon_box.SizeMode = PictureBoxSizeMode.AutoSize;
            icon_box.Location = new Point(12, 12);

            Label title_label = new Label();
            title_label.AutoSize = true;
            title_label.Font = new Font(Font, FontStyle.Bold);
            title_label.Text = title;
            title_label.Location = new Point(icon_box.Right + 12, 12);

            Label content_label = new Label();
            content_label.AutoSize = true;
            // A maximum width of 380 with height 0 makes long content wrap at 380 pixels while the
            // label still grows downward without limit.
            content_label.MaximumSize = new Size(380, 0);
            content_label.Text = content;
            content_label.Location = new Point(title_label.Left, title_label.Bottom + 8);

            Button ok_button = new Button();
            ok_button.Text = "OK";
            ok_button.DialogResult = DialogResult.OK;

            Controls.AddRange(new Control[] { icon_box, title_label, content_label, ok_button });
            // The button's right edge lines up with the wider of the title and content labels, and
            // it sits 16 pixels below whichever of the content and the icon reaches lower.
            ok_button.Location = new Point(Math.Max(content_label.Right, title_label.Right) - ok_button.Width, Math.Max(content_label.Bottom, icon_box.Bottom) + 16);
            // Enter and Esc both press OK, so the dialog always closes with DialogResult.OK.
            AcceptButton = CancelButton = ok_button;
        }
    }
}
