using Sunny.UI;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Z.ExtensionMethods;

namespace Obsalin
{
    partial class FrmAutotraderCoNzSetting
    {
        private void InitializeComponent()
        {
            T Put<T>(T control, Control parent, int x, int y, int width, int height = 28) where T : Control
            {
                control.SetBounds(x, y, width, height);
                parent.Controls.Add(control);
                return control;
            }
            ClientSize = new Size(680, 500);
            Tab1 = Put(new UITabControl { Dock = DockStyle.Fill }, this, 0, 0, 0);
            Tab1.BringToFront();
            Tab1.TabPages.AddRange(new[] { TabOptions = new TabPage(), TabFilters = new TabPage() });
            LblLogin = Put(new UILabel { Font = new Font(Font, FontStyle.Bold) }, TabOptions, 10, 10, 200);
            LblUsername = Put(new UILabel(), TabOptions, 20, 42, 110);
            Username = Put(new UITextBox(), TabOptions, 140, 40, 200);
            LblPassword = Put(new UILabel(), TabOptions, 20, 77, 110);
            Password = Put(new UITextBox { UseSystemPasswordChar = true }, TabOptions, 140, 75, 200);
            LblOptions = Put(new UILabel { Font = LblLogin.Font }, TabOptions, 10, 112, 200);
            LblPhoneFormat = Put(new UILabel { Text = "Phone format" }, TabOptions, 20, 144, 110);
            PhoneFormat = Put(new UIComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, TabOptions, 140, 142, 200);
            PhoneFormat.Items.AddRange(new object[] { "+{countryCode}{phoneNoCode}", "{countryCode}{phoneNoCode}", "0{phoneNoCode}" });
            LblFilterPhoneInitial = Put(new UILabel { Text = "Phone initial" }, TabOptions, 20, 179, 110);
            FilterPhoneInitial = Put(new UITextBox(), TabOptions, 140, 177, 200);
            FilterPhoneInitialInfo = Put(new UILabel(), TabOptions, 350, 179, 310);
            IsSaveOnlyHasPhone = Put(new UICheckBox(), TabOptions, 20, 212, 320);
            LblInterval = Put(new UILabel { Font = LblLogin.Font }, TabOptions, 10, 247, 200);
            LblIntervalList = Put(new UILabel(), TabOptions, 20, 279, 120);
            IntervalListMin = Put(new UITextBox(), TabOptions, 150, 277, 60);
            uiLabel11 = Put(new UILabel { Text = "~" }, TabOptions, 215, 279, 20);
            IntervalListMax = Put(new UITextBox(), TabOptions, 240, 277, 60);
            LblSecond1 = Put(new UILabel(), TabOptions, 305, 279, 80);
            LblIntervalNextPage = Put(new UILabel(), TabOptions, 20, 314, 120);
            IntervalNextPageMin = Put(new UITextBox(), TabOptions, 150, 312, 60);
            uiLabel7 = Put(new UILabel { Text = "~" }, TabOptions, 215, 314, 20);
            IntervalNextPageMax = Put(new UITextBox(), TabOptions, 240, 312, 60);
            LblSecond2 = Put(new UILabel(), TabOptions, 305, 314, 80);
            LblIntervalDetail = Put(new UILabel(), TabOptions, 20, 349, 120);
            IntervalDetailMin = Put(new UITextBox(), TabOptions, 150, 347, 60);
            uiLabel1 = Put(new UILabel { Text = "~" }, TabOptions, 215, 349, 20);
            IntervalDetailMax = Put(new UITextBox(), TabOptions, 240, 347, 60);
            LblSecond3 = Put(new UILabel(), TabOptions, 305, 349, 80);
            BtnReset = Put(new UISymbolButton(), TabOptions, 20, 390, 150, 32);
            LblFilterUrls = Put(new UILabel(), TabFilters, 10, 10, 400);
            FilterUrls = Put(new UITextBox { Multiline = true }, TabFilters, 10, 40, 640, 300);

            Load += FrmAutotraderCoNzSetting_Load;
            PhoneFormat.SelectedIndexChanged += PhoneFormat_SelectedIndexChanged;
            FilterPhoneInitial.TextChanged += FilterPhoneInitial_TextChanged;
            IsSaveOnlyHasPhone.CheckedChanged += IsSaveOnlyHasPhone_CheckedChanged;
            BtnReset.Click += BtnReset_Click;
        }

        protected override bool CheckData()
        {
            var intervals = new[] { IntervalListMin, IntervalListMax, IntervalNextPageMin, IntervalNextPageMax, IntervalDetailMin, IntervalDetailMax }
                .Select(t => int.TryParse(t.Text, out int seconds) ? seconds : -1).ToArray();
            if (intervals.Any(i => i < 0)) return false;
            var cfg = Session.Cfg;
            (cfg.IntervalListMin, cfg.IntervalListMax, cfg.IntervalNextPageMin, cfg.IntervalNextPageMax, cfg.IntervalDetailMin, cfg.IntervalDetailMax) = (intervals[0], intervals[1], intervals[2], intervals[3], intervals[4], intervals[5]);
            cfg.Username = Username.Text;
            cfg.Password = Password.Text == "" ? "" : Password.Text.EncryptRSA(Module1.SERT("", 505321345));
            cfg.PhoneFormat = PhoneFormat.Text;
            cfg.FilterPhoneInitial = FilterPhoneInitial.Text;
            cfg.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
            cfg.FilterUrls = FilterUrls.Text;
            return true;
        }
    }
}
