/*
 * Switches the form between a running and a stopped state using shared Session flags.
 * RefreshControlStates starts a run only when no previous process is recorded: it locks the
 * inputs, shows progress, turns the process button into Stop, starts both save timers and calls
 * GetDetail. ApplyStoppedState reverses these changes, stamps LastUpdate and then calls
 * SaveSession(false).
 */
using AngleSharp;
using AngleSharp.Dom;
using Mapster;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Obsalin;
using Serenity.Services;
using Sunny.UI;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Z.ExtensionMethods;

namespace Obsalin
{
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
        private void RefreshControlStates()
        {
            // The Continue button is hidden on every call, whichever branch follows.
            BtnContinue.Visible = false;
            // Only an empty LastProcess starts a new run; any other value leaves the rest of the
            // controls unchanged.
            if (Session.LastProcess == "")
            {
                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = true;
                BtnExportToExcel.Visible = false;
                Session.IsProcessing = true;
                Session.IsStopScroll = true;
                BtnProses.Text = UiTextConfig.Current.Stop;
                BtnProses.Enabled = true;
                // Both timers run only between this point and ApplyStoppedState, which disables
                // them again.
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                GetDetail();
            }

        }

        private void HideWaitingIndicator()
        {
            TimerWaiting.Stop();
            Waiting.Visible = false;
        }

        private void ApplyFilterUrls()
        {
            if (string.IsNullOrEmpty(Session.Cfg.FilterUrls) == false)
            {
                // Entries are kept even when empty because of StringSplitOptions.None, so "aℰℰb"
                // yields "a", "" and "b".
                var urls = Session.Cfg.FilterUrls.Split(new[] { "ℰ" }, StringSplitOptions.None);
                Browser.InitFilterUrl(urls, CoreWebView2WebResourceContext.All);
            }
        }


        private void ApplyStoppedState()
        {
            Session.IsStopScroll = true;
            Session.IsProcessing = false;
            Category.Enabled = true;
            LimitResults.Enabled = true;
            SaveToList.Enabled = true;
            BtnAddList.Enabled = true;
            BtnRefreshList.Enabled = true;
            BtnOtherOptions.Enabled = true;
            BtnActions.Enabled = true;
            BtnProses.Text = UiTextConfig.Current.Start;
            BtnProses.Enabled = true;
            Progres.Visible = false;
            // Export is offered only when at least one result exists.
            BtnExportToExcel.Visible = Result.Datas.Count > 0;
            timerSaveSetting.Enabled = false;
            timerSaveToDb.Enabled = false;
            // LastUpdate is set before SaveSession(false) is called.
            Session.LastUpdate = DateTime.Now;
            SaveSession(false);
        }


        private void AdvanceProgress()
        {
            // Moves the progress bar one step per call.
            Progres.Value += 1;
        }
    }
}
