/*
 * Form start-up and the settings menu for an Autotrader scraping session, both working on the
 * shared Session object. On load, an unfinished earlier session is either resumed, by rebinding
 * its saved logs and results, or reset to page 1 with empty lists. Either branch then starts the
 * save timer and the driver. The settings dialog edits the same Session, saves it, and rebuilds
 * the browser only when the filter URLs change.
 */
using Mapster;
using Microsoft.CSharp.RuntimeBinder;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static Sunny.UI.BaseConfig<UiTextConfig>;


namespace Obsalin
{
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
        private async void FrmAutotraderCoNz_Load(object sender, EventArgs e)
        {
            BtnProses.Enabled = true;
            BtnActions.Enabled = true;

            AddLog(Current.ReadyToStart, "stats");

            // When the flag is false, load only enables the buttons and logs; the timer and driver
            // are not started here.
            if (this.IsLastSessionNotCompleted)
            {
                // The flag is cleared before asking, so the prompt appears once per unfinished
                // session.
                this.IsLastSessionNotCompleted = false;
                var r = this.ShowAskDialog(""
                    , Current.SessionNotCompleted.Replace("{toolName}", this.ToolName)
                    , UIStyle.Orange, true);
                if (r)
                {
                    this.BtnContinue.Visible = true;

                    this.Log.Datas = this.Session.Logs;
                    this.Log.AdaPerubahan = true;

                    this.Result.Datas = Session.Results;
                    Result.AdaPerubahan = true;

                    // Passes the restored result count as text; for example, 12 saved leads show
                    // as "12".
                    FrmMenu.EditStatus(Account, this.Result.Datas.Count.ToString());
                    this.timerSaveSetting.Enabled = true;
                    await this.Browser.InitDriver();
                }
                else
                {
                    this.BtnContinue.Visible = false;
                    // Resetting rewinds paging and scrolling to 1 and replaces every list, so the
                    // log and result views are rebound to the new empty lists.
                    this.Session.Page = 1;
                    this.Session.ScrollKe = 1;
                    this.Session.IsProcessing = false;
                    this.Session.IsStopScroll = false;

                    this.Session.Targets = new List<LeadTarget>();
                    this.Session.Logs = new List<Log>();
                    this.Session.Results = new List<Lead>();

                    this.Log.Datas = this.Session.Logs;
                    this.Log.AdaPerubahan = true;
                    this.Result.Datas = Session.Results;
                    Result.AdaPerubahan = true;

                    this.Session.LastUpdate = DateTime.UtcNow;

                    this.timerSaveSetting.Enabled = true;
                    await this.Browser.InitDriver();
                }
            }
        }

        #region User Setting
        private async void MenuClicked(object sender, EventArgs e)
        {
            // The value is captured before the dialog edits Session.Cfg, so a change can be
            // detected afterwards.
            string beforeChangeFilterUrl = Session.Cfg.FilterUrls;
            FrmAutotraderCoNzSetting frm = new FrmAutotraderCoNzSetting(this.Session);
            frm.Render();
            frm.ShowDialog();
            if (frm.IsOK)
            {

                this.SaveSession(true);

                string afterChangeFilterUrl = Session.Cfg.FilterUrls;
                if (beforeChangeFilterUrl != afterChangeFilterUrl)
                {
                    // The old driver and browser are released before a new browser is set up for
                    // the changed filter URLs.
                    if (this.Driver != null) await this.Driver.DisposeAsync();
                    this.Browser?.DisposeBrowser();
                    this.SetupBrowser();
                    await this.Browser.InitBrowser();
                }

            }
            // The dialog is disposed whether it was confirmed or cancelled.
            frm.Dispose();
        }
        #endregion
    }
}
