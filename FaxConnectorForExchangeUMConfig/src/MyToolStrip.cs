/*
 * Tool strip that paints normally, then draws a one-pixel dark line along its bottom edge.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TalriVia
{
  class MyToolStrip : ToolStrip
  {
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      e.Graphics.DrawLine(SystemPens.ControlDark, 0, (Height - 1), Width, (Height - 1));
    }
  }
}
