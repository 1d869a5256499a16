/*
 * Menu actions for this form: one clears the embedded browser's cache after the user confirms, and
 * another starts a run over saved searches. The run reads enabled plugin settings for three codes
 * and logs each one in. It then loads accounts from the enabled NZ settings that share that
 * setting's resource_url. Next it fetches the owner's enabled searches for site 20005 and hands
 * each one to SearchGrabHandle. An error in one search is written to that search's row and logged,
 * and errors outside a single search go to AddLog.
 */
using AngleSharp.Common;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Mapster;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serenity.Services;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using Panel = System.Windows.Forms.Panel;
using TextBox = System.Windows.Forms.TextBox;
using Timer = System.Threading.Timer;
using WebClient = System.Net.WebClient;

namespace Obsalin
{
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
        /// <summary>
        /// The success tip and navigation run only when the user confirms and ClearCache returns a
        /// non-empty URL, so a null or empty result leaves the page as it is.
        /// </summary>
        private async void MnClearCache_Click(object? sender, EventArgs e)
        {
            bool result = this.ShowAskDialog("已将所有搜索人显示页面设置为30条0页!\r\n Automatically clear cache?", "Tip");
            if (result)
            {
                string url = await WebView2Helper.ClearCache(this.Browser.WebView);
                if (!string.IsNullOrEmpty(url))
                {
                    UIMessageTip.ShowOk(Sunny.UI.BaseConfig<UiTextConfig>.Current.Successfully);
                    await Browser.NavigateToAsync(url);
                }
            }
        }

        /// <summary>
        /// Invoke runs the delegate on the UI thread and returns its Task for the await. Task.Run
        /// then starts the load on the thread pool, and the load marshals back to the UI thread
        /// itself.
        /// </summary>
        private async void ToolStripMenuItemTestLoadTimer_Click(object? sender, EventArgs e)
        {
            try
            {
                await (Task)this.Invoke(new Func<Task>(async () =>
                {
                    await Task.Run(async () =>
                    {
                        await LoadSearchData_Autotrader_Co_Nz();
                    });
                }));
            }
            catch (Exception ex)
            {
                // Exceptions that reach this handler through the awaited tasks are logged as
                // errors.
                this.AddLog("报错::" + ex.Message, "error", true);
            }
        }

        async Task LoadSearchData_Autotrader_Co_Nz()
        {
            int Step = 0;
            try
            {
                // The body runs on the UI thread because it reads ToggleSaveData1 and calls form
                // members.
                this.Invoke(new Action(async () =>
                {
                    try
                    {
                        // The toggle is read once per run, and the same value is passed to every
                        // login below.
                        var SaveData = ToggleSaveData1.Active;
                        List<string> allowcode = new List<string>() { "NZ", "NZ_dup", "NZ_mob" };

                        RsApi<List<Pluginsetting>> rs_plu_lis = await service.List(new ListRequest()
                        {
                            EqualityFilter = new Dictionary<string, object>() {
                            { "code",allowcode },
                            { "enable",1 }
                        }
                        });
                        if (rs_plu_lis.EntityList != null)
                        {
                            List<Pluginsetting> plu_list = rs_plu_lis.EntityList;

                            foreach (Pluginsetting ps in plu_list)
                            {
                                // Each setting is logged in before its accounts and searches are
                                // loaded.
                                RsApi<Pluginsetting>? rs_login = await LoginCake(ps, SaveData);

                                // This query keeps only code NZ with the same resource_url as ps,
                                // so an NZ_dup or NZ_mob setting loads the accounts of its
                                // matching NZ settings.
                                RsApi<List<Pluginsetting>> rs_plu = await service.List(new ListRequest()
                                {
                                    EqualityFilter = new Dictionary<string, object>() {
                                    { "code","NZ" },
                                    { "enable",1 },
                                    { "resource_url",ps.resource_url },
                                }
                                });
                                if (rs_plu.EntityList != null)
                                {
                                    await LoadAccountData(rs_plu.EntityList);
                                }


                                List<Searchsetting> cars;
                                // Searches are selected by owner ps.user_id, the enabled flag and
                                // site 20005, with the two *_not_like entries passed as further
                                // conditions.
                                cars = await service.List<Searchsetting>(new ListRequest()
                                {
                                    EqualityFilter = new Dictionary<string, object>() {
                                    { "user_id", ps.user_id},
                                    { "enable",1 },
                                    { "site", 20005},
                                    { "others_not_like", "type_third=defaultCar" },
                                    { "url_not_like", "resource_url="+ps.resource_url}
                                }
                                });

                                if (cars != null && cars.Count > 0)
                                {
                                    await cars.ForEachAsync(async (l, cancellationToken) =>
                                    {
                                        // The try wraps each search on its own, so a failing
                                        // search is recorded and the remaining searches still run.
                                        try
                                        {
                                            await SearchGrabHandle(l);
                                        }
                                        catch (Exception ex)
                                        {
                                            Database db = new Database();
                                            // Backslashes and single quotes are doubled so the
                                            // message fits inside the single-quoted literal in the
                                            // update below.
                                            string grabMsg = (ex.Message ?? "").Replace("\\", "\\\\").Replace("'", "''");
                                            // The failure clears grab_total and stores the message
                                            // and the current time on the row matched by both id
                                            // and site.
                                            db.ExecuteSql($@"update searchsetting set grab_total= '', grab_msg='{grabMsg}',grab_time=now() where id={l.id} and site = {l.site}");
                                            this.AddLog("线程执行报错:" + ex.Message, "error", true);
                                        }

                                    });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The try covers the whole lambda body, so the outer catch below sees only
                        // exceptions raised by Invoke itself.
                        this.AddLog("LoadSearchData_Autotrader_Co_Nz报错::" + ex.Message, "error", true);
                    }

                }));
            }
            catch (Exception ex)
            {
                this.AddLog(string.Format("第{0}步报错::{1}", Step, ex.Message), "error", true);
            }
        }

    }
}
