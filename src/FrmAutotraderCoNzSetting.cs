/*
 * Settings dialog that loads an AppSettings object into its controls, shows a preview built from
 * the phone-prefix filter, and writes some edits straight back to the shared session
 * configuration. The constructor builds the controls, matches the tab colours to the form and
 * applies translated captions. Load then fills the controls from Session.Cfg and only afterwards
 * sets SdhInit, so the change handlers rebuild the preview only once loading is done. The phone
 * format, the phone-only checkbox and the prefix filter text are copied into Session.Cfg by their
 * handlers, while SetCfg also serves the reset button by loading a fresh AppSettings.
 */
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Z.ExtensionMethods;

namespace Obsalin
{
    public partial class FrmAutotraderCoNzSetting : UIEditForm
    {
        private AppSession Session;
        /// <summary>
        /// Stays false while Load is filling the controls, so change events raised by SetCfg don't
        /// rebuild the preview from half-loaded fields.
        /// </summary>
        private bool SdhInit = false;

        private System.ComponentModel.IContainer components = null;
        private UITabControl Tab1;
        private TabPage TabOptions;
        private TabPage TabFilters;
        private UITextBox FilterUrls;
        private UILabel LblFilterUrls;
        private UILabel LblSecond1;
        private UITextBox IntervalListMin;
        private UILabel LblIntervalList;
        private UILabel uiLabel11;
        private UITextBox IntervalListMax;
        private UILabel uiLabel7;
        private UITextBox IntervalNextPageMax;
        private UILabel LblSecond2;
        private UITextBox IntervalNextPageMin;
        private UILabel LblIntervalNextPage;
        private UILabel uiLabel1;
        private UITextBox IntervalDetailMax;
        private UILabel LblSecond3;
        private UITextBox IntervalDetailMin;
        private UILabel LblIntervalDetail;
        private UISymbolButton BtnReset;
        private UITextBox Password;
        private UILabel LblPassword;
        private UITextBox Username;
        private UILabel LblUsername;
        private UILabel LblLogin;
        private UILabel LblInterval;
        private UILabel LblOptions;
        private UICheckBox IsSaveOnlyHasPhone;
        private UILabel FilterPhoneInitialInfo;
        private UITextBox FilterPhoneInitial;
        private UILabel LblPhoneFormat;
        private UILabel LblFilterPhoneInitial;
        private UIComboBox PhoneFormat;

        public FrmAutotraderCoNzSetting(AppSession session)
        {
            InitializeComponent();

            this.Session = session;

            // Tab pages are given the form's colour so they blend with the dialog background.
            TabOptions.BackColor = this.BackColor;
            TabFilters.BackColor = this.BackColor;

            // The form is added to App.TranslateForms and its captions are set from the current
            // UiTextConfig straight away.
            App.TranslateForms.Add(this);
            TranslateForm();
        }

        private void PhoneFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The format is stored before the SdhInit check, so a selection made during loading
            // still reaches the session.
            Session.Cfg.PhoneFormat = this.PhoneFormat.Text;

            if (SdhInit)
                SetFilterPhoneInitial();
        }
        
        private void FrmAutotraderCoNzSetting_Load(object sender, EventArgs e)
        {
            SetCfg(Session.Cfg);

            // The flag is set only after SetCfg, and the preview is then built once by hand with
            // every control filled.
            SdhInit = true;
            SetFilterPhoneInitial();
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            // A new AppSettings supplies the defaults. SetCfg only refills the controls;
            // Session.Cfg changes only where a control handler copies a value into it.
            AppSettings cfg = new AppSettings();
            SetCfg(cfg);
        }

        private void IsSaveOnlyHasPhone_CheckedChanged(object sender, EventArgs e)
        {
            Session.Cfg.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
        }

        private void FilterPhoneInitial_TextChanged(object sender, EventArgs e)
        {
            if (SdhInit)
                SetFilterPhoneInitial();
        }

        public void SetCfg(AppSettings cfg)
        {
            this.Username.Text = cfg.Username;
            // The box is cleared first so that an empty stored password leaves it blank instead of
            // keeping the previous text, for example after a reset.
            this.Password.Text = "";

            this.FilterPhoneInitial.Text = cfg.FilterPhoneInitial;
            this.PhoneFormat.SelectedIndex = this.PhoneFormat.FindStringExact(cfg.PhoneFormat);
            // A stored password is decrypted with a key produced by Module1.SERT before it is
            // shown.
            if (string.IsNullOrEmpty(cfg.Password) == false) this.Password.Text = cfg.Password.DecryptRSA(Module1.SERT("", 505321345));

            this.IsSaveOnlyHasPhone.Checked = cfg.IsSaveOnlyHasPhone;
            this.IntervalListMin.Text = cfg.IntervalListMin.ToString();
            this.IntervalListMax.Text = cfg.IntervalListMax.ToString();
            this.IntervalNextPageMin.Text = cfg.IntervalNextPageMin.ToString();
            this.IntervalNextPageMax.Text = cfg.IntervalNextPageMax.ToString();
            this.IntervalDetailMin.Text = cfg.IntervalDetailMin.ToString();
            this.IntervalDetailMax.Text = cfg.IntervalDetailMax.ToString();
            this.FilterUrls.Text = cfg.FilterUrls;
        }

        public void TranslateForm()
        {
            UiTextConfig ct = BaseConfig<UiTextConfig>.Current;

            this.Text = ct.Options;
            this.TabOptions.Text = ct.Options;
            this.TabFilters.Text = ct.Filters;
            
            this.LblLogin.Text = ct.Login;
            this.LblUsername.Text = ct.Username;
            this.LblPassword.Text = ct.Password;

            this.LblOptions.Text = ct.Options;
            this.IsSaveOnlyHasPhone.Text = ct.IsSaveOnlyHasPhone;
            this.LblInterval.Text = ct.Interval;
            this.LblIntervalList.Text = ct.List;
            this.LblIntervalNextPage.Text = ct.NextPage;
            this.LblIntervalDetail.Text = ct.GetDetail;
            this.LblSecond1.Text = ct.Seconds;
            this.LblSecond2.Text = ct.Seconds;
            this.LblSecond3.Text = ct.Seconds;
            this.LblFilterUrls.Text = ct.FilterBlockedUrls;
            this.BtnReset.Text = ct.ResetDefault;
        }

        public void SetFilterPhoneInitial()
        {
            string txt = "";
            try
            {
                // Every occurrence of one character is removed from the filter text, and the
                // cleaned text is written back to the box before it is saved to the session.
                this.FilterPhoneInitial.Text = this.FilterPhoneInitial.Text.Replace(Module1.SERT("怱", 223895574), "");

                Session.Cfg.FilterPhoneInitial = this.FilterPhoneInitial.Text;

                if (!string.IsNullOrEmpty(this.PhoneFormat.Text) && string.IsNullOrEmpty(this.FilterPhoneInitial.Text) == false)
                {
                    // The prefix is the part of the chosen format text found between two marker
                    // strings.
                    string prefix = this.PhoneFormat.Text.GetBetween(Module1.SERT("⎂", 294200234), Module1.SERT("龞", 1320525751));

                    if (string.IsNullOrEmpty(this.FilterPhoneInitial.Text) == false)
                    {
                        // For items a and b, the loop builds prefix+a+suffix and prefix+b+suffix,
                        // which are then joined with a separator into one preview string.
                        string[] items = this.FilterPhoneInitial.Text.Split(Module1.SERT("㑆", 1780954237), StringSplitOptions.None);

                        List<string> newitems = new List<string>();
                        foreach (var item in items)
                        {
                            newitems.Add(prefix + item + Module1.SERT("談談", 2138278591));
                        }

                        txt = string.Join(Module1.SERT("䁓䁟", 883769471), newitems);
                    }
                }                
            }
            catch (Exception ex)
            {
                // txt is assigned only as the last step in the try block, so any exception leaves
                // the preview without a prefix list; the message is passed to App.Debug.
                App.Debug(Module1.SERT("", 895667653) + ex.Message, Module1.SERT("┄┳┳┮┳", 1786455361));
            }

            // The label is refreshed in every case, including an empty filter or format, and
            // always ends with the translated PhoneInitial caption.
            this.FilterPhoneInitialInfo.Text = txt + Module1.SERT("⮍⮃", 1890593699) + BaseConfig<UiTextConfig>.Current.PhoneInitial;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container may be null when no designer components were created, so it
            // is only disposed when it exists and the call comes from Dispose rather than a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
