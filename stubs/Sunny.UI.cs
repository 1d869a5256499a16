// Stand-in for the SunnyUI control library (not served): plain subclasses of the Windows Forms controls, dialogs through a small modal form.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Sunny.UI
{
    public enum UIStyle { Blue, Orange }

    public class UILabel : Label { }
    public class UITextBox : TextBox { }
    public class UIComboBox : ComboBox { }
    public class UICheckBox : CheckBox { }
    public class UISymbolButton : Button { }
    public class UITabControl : TabControl { }
    public class UIProcessBar : ProgressBar { }

    public class UISwitch : CheckBox
    {
        public UISwitch() { Appearance = Appearance.Button; }
        public bool Active { get => Checked; set => Checked = value; }
    }

    public class UIComboTreeView : TreeView
    {
        public UIComboTreeView() { CheckBoxes = true; }
        public override string Text { get => string.Join("; ", Nodes.Cast<TreeNode>().Where(n => n.Checked).Select(n => n.Text)); set { } }
    }

    public class BaseConfig<T> where T : new()
    {
        public static T Current { get; } = new T();
    }

    public class UIForm : Form
    {
        /// <summary>When set (by a test), answers the dialogs instead of the user: message in, reply out (null for No or Cancel).</summary>
        public static Func<string, string> Reply;

        private string Ask(string title, string message, string input)
        {
            if (Reply != null) return Reply(message);
            using (var dialog = new Form { Text = title, ClientSize = new Size(420, 150), StartPosition = FormStartPosition.CenterParent })
            {
                var text = new TextBox { Text = input, Dock = DockStyle.Top, Visible = input != null };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                var buttons = new Panel { Dock = DockStyle.Bottom, Height = 32 };
                buttons.Controls.AddRange(new Control[] { ok, cancel });
                dialog.Controls.AddRange(new Control[] { new Label { Text = (title + "\n\n" + message).Trim(), Dock = DockStyle.Fill }, text, buttons });
                dialog.AcceptButton = ok;
                return dialog.ShowDialog(this) == DialogResult.OK ? text.Text : null;
            }
        }

        public bool ShowAskDialog(string title, string message, UIStyle style = UIStyle.Blue, bool showMask = false) => Ask(title, message, null) != null;

        public void ShowWarningDialog(string message, bool showMask = false) => Ask("", message, null);

        public bool ShowInputStringDialog(ref string value, bool checkEmpty, string description)
        {
            string reply = Ask("", description, value);
            if (reply == null || checkEmpty && reply == "") return false;
            value = reply;
            return true;
        }
    }

    public class UIEditForm : UIForm
    {
        public bool IsOK { get; private set; }

        public UIEditForm()
        {
            var ok = new Button { Text = "OK", Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            Controls.Add(buttons);
            ok.Click += (s, e) => { if (CheckData()) { IsOK = true; DialogResult = DialogResult.OK; } };
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected virtual bool CheckData() => true;

        public void Render() => BackColor = SystemColors.Control;
    }

    public static class UIMessageTip
    {
        public static void ShowOk(string text)
        {
            var tip = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, TopMost = true, StartPosition = FormStartPosition.CenterScreen, Size = new Size(240, 40), BackColor = Color.Honeydew };
            tip.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            var timer = new Timer { Interval = 1500, Enabled = true };
            timer.Tick += (s, e) => { timer.Dispose(); tip.Close(); };
            tip.Show();
        }
    }
}
