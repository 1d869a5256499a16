/*
 * Collects seller leads for the form's session. GetDetail goes through each target not yet marked
 * done: it waits a random number of seconds, fetches the seller record from the site's listings
 * API, and normalises the phone number. It then either adds a Lead to Result or counts the target
 * as ignored, and advances the progress bar. Because finished targets are flagged, a later run
 * resumes with the rest. GetCategoryId, TranslateForm and AddLog map categories, set UI text and
 * write logs.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Sunny.UI;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
        #region Methods
        /// <summary>
        /// Compares Category against several values from Module1.SERT and returns the matching id,
        /// or an empty string when no branch matches.
        /// </summary>
        private string GetCategoryId(string Category)
        {
            string categoryId = "";
            if (Category == Module1.SERT("", 881305804))
            {
                categoryId = Module1.SERT("", 1489975360);
            }
            else if (Category == Module1.SERT("门缸ꦕ汦汨ꦎ汯排排起障", 221265155))
            {
                categoryId = Module1.SERT("1", 1143357079);
            }
            else if (Category == Module1.SERT("ㅱㅖㅍㄙㅖㅟㅟㅜㅋㅊ", 54276409))
            {
                categoryId = Module1.SERT("ᢅᣟᣙᣏᣎᢇᣉᣋᣘᣙᢇᣌᣅᣘᢇᣙᣋᣆᣏᢅᣚᣘᣅᣇᣅᣙᢅ", 1677596842);
            }
            else if (Category == Module1.SERT("", 755790149))
            {
                categoryId = Module1.SERT("\uF866\uF82C\uF83F\uF866", 914946121);
            }
            return categoryId;
        }
        /// <summary>
        /// Invoke runs the indicator update on the form's UI thread and waits for it to finish.
        /// </summary>
        public void ShowWaiting(int inSecond)
        {
            var waiting = new WaitingState();
            waiting.form = this;
            waiting.inSecond = inSecond;
            Invoke(new Action(waiting.UpdateWaitingIndicator));
        }
        /// <summary>
        /// If Log is null, the message is dropped.
        /// </summary>
        public void AddLog(string Message, string Category = "Info", bool AddToDebug = true)
        {
            Log?.AddData(ToolName, Message, Category, AddToDebug);
        }
        /// <summary>
        /// Copies the current UiTextConfig texts onto the controls, then lets Log and Result
        /// translate their own parts if they exist.
        /// </summary>
        public void TranslateForm()
        {
            var current = BaseConfig<UiTextConfig>.Current;
            LblCategory.Text = current.Category;
            LblLimitResults.Text = current.LimitResults;
            LblData.Text = current.Data;
            LblSaveToList.Text = current.SaveToList;
            LblOptions.Text = current.Options;
            IsDebug.Text = current.IsDebug;
            IsLoadImages.Text = current.IsLoadImages;
            BtnProses.Text = current.Start;
            BtnContinue.Text = current.Continue;
            BtnExportToExcel.Text = current.ExportToExcel;
            BtnOtherOptions.Text = current.OtherOptions;
            BtnActions.Text = current.Actions;
            MnClearCache.Text = current.ClearCache;
            MnTest.Text = current.Test;
            TabProcess.Text = current.Process;
            TabResult.Text = current.Results;
            TabLogs.Text = current.Logs;
            Log?.Translate();
            Result?.Translate();
        }
        public async void GetDetail()
        {
            int step = 0;
            try
            {
                var targets = Session.Targets.Where(t => !t.IsDone).ToList();
                // The bar starts at the count already done: with 10 targets and 3 done, Maximum is
                // 10 and Value is 3.
                Progres.Maximum = Session.Targets.Count;
                Progres.Value = Session.Targets.Count - targets.Count;
                Progres.Visible = true;
                foreach (var target in targets)
                {
                    step = 1;
                    // The delay is in seconds, so it is multiplied by 1000 for Task.Delay.
                    int deLay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin, Session.Cfg.IntervalDetailMax);
                    ShowWaiting(deLay);
                    await Task.Delay(deLay * 1000);
                    // Checked after the wait, so a stop during the delay ends the loop before any
                    // fetch, without calling StopScrape.
                    if (!Session.IsProcessing) return;

                    step = 2;
                    var user = JsonConvert.DeserializeObject<AutotraderCoNzUser>(await Http.GetStringAsync($"{ConfigurationManager.AppSettings["SiteUrl"]}api/listings/{target.ExtId}/seller")).Data;
                    // Example: "+64 021-123 4567" keeps the digits "640211234567", loses "64" to
                    // give "0211234567", then loses the leading zero to give "211234567".
                    string phone = Regex.Replace(user.phone ?? "", @"\D", "");
                    if (phone.StartsWith("64")) phone = phone.Substring(2);
                    phone = phone.TrimStart('0');
                    // Set before saving, so a target skipped for having no phone is not fetched
                    // again on a later run.
                    target.IsDone = true;

                    step = 3;
                    if (phone == "" && Session.Cfg.IsSaveOnlyHasPhone)
                    {
                        Session.JmlIgnored += 1;
                    }
                    else
                    {
                        // PhoneFormat placeholders are filled in; with "+{countryCode}
                        // {phoneNoCode}" this gives "+64 211234567".
                        Result.Datas.Add(new Lead { ExtId = target.ExtId, Name = user.name, Title = target.Title, Phone = phone == "" ? "" : Session.Cfg.PhoneFormat.Replace("{countryCode}", "64").Replace("{phoneNoCode}", phone) });
                        Result.AdaPerubahan = true;
                        FrmMenu.EditStatus(Account, Result.Datas.Count.ToString());
                    }
                    AdvanceProgress();
                }
                StopScrape();
            }
            catch (Exception ex)
            {
                // step shows the failing stage: 1 the wait, 2 the fetch and parse, 3 saving. At
                // stage 3 the target is already marked done.
                AddLog($"GetDetail({step}): {ex.Message}", "error", true);
                StopScrape();
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
