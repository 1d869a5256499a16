/*
 * Base form shared by the tools. OnLoad restores the saved session from a JSON file named after
 * ToolCode, or starts a fresh one. It records whether that session was still processing and
 * creates the browser inside PnlBrowser. SaveSession writes the session back with the grid and log
 * rows.
 */
using AngleSharp.Html.Parser;
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public abstract class FrmWithCallBack : UIForm
    {
        public AppSession Session;
        public bool IsLastSessionNotCompleted;
        public WebView2Browser Browser;
        public WebView2DevToolsContext Driver;
        public HtmlParser Parser = new HtmlParser();
        public List<string> LstStr = new List<string>();
        public FrmMenu FrmMenu;
        public string Account, ToolName, ToolCode;
        protected UcLog Log;
        protected UcGrid<Lead> Result;
        protected Panel PnlBrowser;

        /// <summary>
        /// With ToolCode "AutotraderCoNz" this is AutotraderCoNz.session.json in the startup
        /// folder. ToolCode must therefore be set before OnLoad, as FrmMenu does in its
        /// initializer.
        /// </summary>
        private string SessionFile => Path.Combine(Application.StartupPath, ToolCode + ".session.json");

        public abstract string SearchUrl { get; }
        public abstract void OnBrowserReady();
        public abstract void OnDriverLoaded();

        protected override void OnLoad(EventArgs e)
        {
            Session = File.Exists(SessionFile) ? JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile)) : new AppSession(ToolCode, ToolName, new AppSettings());
            IsLastSessionNotCompleted = Session.IsProcessing;
            // PnlBrowser must already be assigned here, because SetupBrowser adds the WebView to
            // it.
            SetupBrowser();
            base.OnLoad(e);
        }

        public void SaveSession(bool showTip)
        {
            // The grid and log rows are handed to Session first so that they are serialized with
            // it.
            Session.SetData(Result.Datas, Log.Datas);
            File.WriteAllText(SessionFile, JsonConvert.SerializeObject(Session, Formatting.Indented));
            if (showTip) UIMessageTip.ShowOk(UiTextConfig.Current.Successfully);
        }

        public void SetupBrowser()
        {
            Browser = new WebView2Browser(this);
            PnlBrowser.Controls.Add(Browser.WebView);
        }
    }
}
