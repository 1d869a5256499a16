/*
 * Runs one pass of listing collection on the results page and then, unless scrolling was stopped,
 * starts the next pass. A pass waits a random interval and ends the run if a no-results element is
 * present. It then scrolls toward the listing titles and reads the listed items through GetList.
 * Finally it turns to the next page, keeps scrolling the same page, or stops scrolling and hands
 * over to GetDetail. Session holds the shared state: IsStopScroll ends the loop, IsProcessing lets
 * a pass return after a wait, and Page, ScrollKe, Targets and TargetLimit steer the branches.
 */
using Obsalin.Autotrader_Co_NZ.Entities;
using Sunny.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;
using System.Threading.Tasks;
using Obsalin.Autotrader_Co_NZ.Entities.NRows;
using Z.ExtensionMethods;

namespace Obsalin
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
        private async Task ScrollAndNextPage()
        {
            // step records the last stage reached, so the catch block's log shows where a failure
            // happened.
            int step = 0;
            int deLay = 0;
            List<HtmlElement> items = null;
            HtmlElement nextPage = null;
            try
            {
                step = 1;
                Session.LastProcess = "";
                step = 2;
                if (!Session.IsStopScroll)
                {
                    step = 3;
                    // Waits a random number of seconds taken from the list interval settings,
                    // converted to milliseconds, so a pick of 4 waits 4000 ms.
                    deLay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalListMin, Session.Cfg.IntervalListMax);
                    ShowWaiting(deLay);
                    await Task.Delay(deLay * 1000);

                    step = 6;
                    var noResult = await Driver.FindElementSafe(global::Module1.SERT("ꯖꯖꮝꮐꮏꮢꮚꮖꮗꮍꮘꮐꮗꮊꯑꮹꮗꮞꯔꮊꮑꮖꮎꯕꯞꮊꮜꮘꮋꮚꮑꯗꮋꮜꮊꮌꮕꮍꮊꯗꮕꮜꮗꮞꮍꮑꯙꯄꯄꯙꯉꯞꯐꮤꮢꮗꮖꮍꯑꮹꮚꮕꮘꮊꮊꯄꯞꮗꮞꯔꮑꮐꮝꮜꯞꯐꮤ", 1252109305), false);
                    // A matching no-results element ends the whole run, not just scrolling:
                    // scraping stops and a warning dialog is shown.
                    if (noResult != null)
                    {
                        step = 7;
                        StopScrape();
                        AddLog(BaseConfig<UiTextConfig>.Current.NoResultStop, global::Module1.SERT("썬썋썃썊", 665961253), true);
                        ShowWarningDialog(BaseConfig<UiTextConfig>.Current.NoResultStop, true);
                        return;
                    }

                    step = 11;
                    var titles = await Driver.FindElementSafe(NRowsConstants.SELECT_LISTING_TITLE, false);
                    // With no listing title on the page, scrolling ends, but the listings already
                    // loaded are still read and detail fetching starts.
                    if (titles == null)
                    {
                        step = 12;
                        Session.IsStopScroll = true;
                        AddLog(BaseConfig<UiTextConfig>.Current.ReachedLimitList, global::Module1.SERT("睱睖睞睗", 877033272), true);
                        await GetList();
                        GetDetail();
                        return;
                    }

                    step = 13;
                    // ScrollKe above 1000 takes the same list-then-detail finish as a missing
                    // title. Each page turn below resets ScrollKe to 1.
                    if (Session.ScrollKe > 1000)
                    {
                        step = 11;
                        Session.IsStopScroll = true;
                        AddLog(BaseConfig<UiTextConfig>.Current.ReachedLimitScroll + " [" + Session.ScrollKe + "]", "", true);
                        await GetList();
                        GetDetail();
                        return;
                    }

                    // Returns quietly if processing was switched off during the wait, with no log
                    // entry and no StopScrape.
                    if (!Session.IsProcessing) return;
                    step = 12;
                    if (titles != null) await titles.ScrollIntoViewIfNeededAsync();
                }

                step = 13;
                // The count of items read here decides every branch below: none, under 10, or 10
                // and more.
                items = await GetList();
                int count = items.Count;
                if (Session.IsDebug) AddLog($"{Session.Page}/{count}/{Session.Targets.Count}", global::Module1.SERT("宊宭宥宬", 1067998147), true);

                step = 14;
                if (count > 0)
                {
                    step = 15;
                    await GetList();
                    if (!Session.IsProcessing) return;

                    step = 16;
                    var lastItem = items.LastOrDefault();
                    if (lastItem != null) await lastItem.ScrollIntoViewIfNeededAsync();

                    step = 17;
                    // Once the collected targets reach the limit, scrolling stops and detail
                    // fetching starts; no further page is opened.
                    if (Session.Targets.Count >= Session.TargetLimit)
                    {
                        Session.IsStopScroll = true;
                        AddLog(BaseConfig<UiTextConfig>.Current.ReachedLimitTarget + " [" + Session.TargetLimit + "] - " + BaseConfig<UiTextConfig>.Current.Data, "", true);
                        GetDetail();
                        return;
                    }

                    step = 18;
                    nextPage = await Driver.FindElementSafe(NRowsConstants.XPATH_ACTIONS_NEXT_PAGE, false);
                    if (nextPage != null)
                    {
                        step = 19;
                        var nextPageClass = await nextPage.GetClassNameAsync();
                        // A next-page link carrying the last-page class means no more pages, so
                        // scrolling stops and detail fetching starts.
                        if (nextPageClass.Contains(NRowsConstants.CLASS_LAST_PAGE))
                        {
                            Session.IsStopScroll = true;
                            GetDetail();
                            return;
                        }
                    }

                    step = 20;
                    // A page turn happens only for 10 or more items. With 7 items and a usable
                    // next-page link, nothing is clicked and nextPage is not null, so the pass
                    // repeats on the same page.
                    if (count >= 10)
                    {
                        Session.Page += 1;
                        Session.ScrollKe = 1;
                        step = 21;
                        if (nextPage != null)
                        {
                            step = 22;
                            // Waits before and after the click, each a fresh random pick from the
                            // next-page interval, so the new page has time to load before the next
                            // pass reads it.
                            deLay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);
                            ShowWaiting(deLay);
                            await Task.Delay(deLay * 1000);
                            if (!Session.IsProcessing) return;

                            step = 23;
                            AddLog(BaseConfig<UiTextConfig>.Current.GoToPage + " [" + Session.Page + "]", global::Module1.SERT("쐬쐋쐃쐊", 779928677), true);
                            await nextPage.ScrollIntoViewIfNeededAsync();
                            await nextPage.ClickAsync();

                            step = 24;
                            deLay = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);
                            ShowWaiting(deLay);
                            await Task.Delay(deLay * 1000);
                        }
                        else
                        {
                            AddLog(BaseConfig<UiTextConfig>.Current.LinkNextPageNotFound, global::Module1.SERT("∼∛∓√", 1990271605), true);
                        }
                    }
                    // This is reached whenever no next-page link was found, whether or not the
                    // count reached 10, and it ends scrolling in favour of the detail pass.
                    if (nextPage == null)
                    {
                        Session.IsStopScroll = true;
                        GetDetail();
                    }
                }
                else
                {
                    // Zero items stops the scrape entirely, with no detail pass.
                    Session.IsStopScroll = true;
                    AddLog(BaseConfig<UiTextConfig>.Current.NoResultStop, "", true);
                    StopScrape();
                }

                step = 25;
                // The next pass starts without await, so this call returns while the next one
                // runs; that pass logs its own failures in its own catch block.
                if (!Session.IsStopScroll) ScrollAndNextPage();
            }
            catch (Exception ex)
            {
                // Any exception is logged as "step/message" and stops the scrape.
                AddLog($"{step}/{ex.Message}", global::Module1.SERT("\uF72C\uF71B\uF71B\uF706\uF71B", 375388009), true);
                StopScrape();
            }
        }
    }
}
