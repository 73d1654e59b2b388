/*
 * List view that watches vertical scroll messages. Each message can open a two-second window that
 * records the current top item. A later scroll inside that window that finds a different top item
 * calls stop_auto_scroll on fax_svc_cfg, so fax_svc_cfg must be set before scrolling starts.
 */
using System;
using System.Windows.Forms;

namespace TalriVia
{
  class ScrollDetectListView : ListView
  {
    public FaxConnectorForExchangeUMConfig fax_svc_cfg;

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == 0x115) // WM_VSCROLL
      {
        if (top_item != null)
        {
            if ((DateTime.Now - start).TotalSeconds > 2.0)
            {
              top_item = null;
            }
            else if (top_item != TopItem)
            {
              fax_svc_cfg.stop_auto_scroll();
            }
        }

        if (top_item == null)
        {
          top_item = TopItem;
          start = DateTime.Now;
        }
      }

      base.WndProc(ref m);
    }

    DateTime start;
    ListViewItem top_item;
  }
}
