/*
 * Starts a menu window with a collapsible accounts panel. Clicking the account link opens a single
 * FrmAutotraderCoNz, or brings it back to the front, and passes it the menu itself plus the
 * account, name and code that the tool uses for its session file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sunny.UI;

namespace Obsalin
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FrmMenu());
        }
    }

    public class FrmMenu : UIForm
    {
        private const string Account = "Autotrader.co.nz";
        private readonly Panel pnlAccount = new Panel { Dock = DockStyle.Top, Height = 36 };
        private readonly UILabel lblStatus = new UILabel { Text = "-", Dock = DockStyle.Fill };
        private FrmAutotraderCoNz tool;

        public FrmMenu()
        {
            Text = "Obsalin";
            ClientSize = new Size(360, 200);
            var lblAccountCollapse = new UILabel { Name = "lblAccountCollapse", Text = "▾ Accounts", Dock = DockStyle.Top, Tag = pnlAccount, Cursor = Cursors.Hand };
            // The label's Tag holds the panel. A click toggles it, and skeprogram later hides it
            // through the same Tag.
            lblAccountCollapse.Click += (s, e) => pnlAccount.Visible = !pnlAccount.Visible;
            var lnkAccount = new LinkLabel { Text = Account, Dock = DockStyle.Left, Width = 160 };
            lnkAccount.Click += (s, e) => OpenTool();
            pnlAccount.Controls.AddRange(new Control[] { lblStatus, lnkAccount });
            Controls.AddRange(new Control[] { pnlAccount, lblAccountCollapse });
        }

        public void OpenTool()
        {
            // A new tool is built only when none exists or the last one was closed and disposed;
            // otherwise the open window is shown again.
            if (tool == null || tool.IsDisposed)
                tool = new FrmAutotraderCoNz { FrmMenu = this, Account = Account, ToolName = Account, ToolCode = "AutotraderCoNz", Text = Account };
            tool.Show();
            tool.Activate();
        }

        public void EditStatus(string account, string status)
        {
            // There is one status label, so each call replaces the shown status whatever account
            // is passed.
            lblStatus.Text = status;
        }

        public void skeprogram(string account, string controlName)
        {
            // The search covers nested controls. Each match needs a Control in its Tag, because a
            // null or other Tag makes the cast throw.
            foreach (var control in Controls.Find(controlName, true))
                ((Control)control.Tag).Visible = false;
        }
    }
}
