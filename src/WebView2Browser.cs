/*
 * Wraps the WebView2 control for one form. InitBrowser creates the core and calls the form's
 * OnBrowserReady. InitDriver makes sure the core exists and navigates to the given url or the
 * form's SearchUrl, awaiting completion. Only after that does it create the DevTools context in
 * form.Driver and call OnDriverLoaded.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public class WebView2Browser
    {
        private readonly FrmWithCallBack form;
        public Microsoft.Web.WebView2.WinForms.WebView2 WebView = new Microsoft.Web.WebView2.WinForms.WebView2 { Dock = DockStyle.Fill };

        public WebView2Browser(FrmWithCallBack form)
        {
            this.form = form;
        }

        public async Task InitBrowser()
        {
            await WebView.EnsureCoreWebView2Async();
            form.OnBrowserReady();
        }

        public async Task InitDriver(string url = "")
        {
            if (WebView.CoreWebView2 == null) await InitBrowser();
            await NavigateToAsync(url == "" ? form.SearchUrl : url);
            form.Driver = await WebView.CoreWebView2.CreateDevToolsContextAsync();
            form.OnDriverLoaded();
        }

        public void InitFilterUrl(string[] urls, CoreWebView2WebResourceContext context)
        {
            foreach (var url in urls) WebView.CoreWebView2.AddWebResourceRequestedFilter(url, context);
            // Every request that matches a filter gets an empty 403 "Blocked" response. Each call
            // adds one more handler.
            WebView.CoreWebView2.WebResourceRequested += (s, e) => e.Response = WebView.CoreWebView2.Environment.CreateWebResourceResponse(null, 403, "Blocked", "");
        }

        public Task NavigateToAsync(string url)
        {
            var done = new TaskCompletionSource<bool>();
            EventHandler<CoreWebView2NavigationCompletedEventArgs> completed = null;
            // The handler removes itself on the first NavigationCompleted, so the task is
            // completed once. A failed navigation faults the task with the url and HTTP status.
            completed = (s, e) =>
            {
                WebView.CoreWebView2.NavigationCompleted -= completed;
                if (e.IsSuccess) done.SetResult(true);
                else done.SetException(new HttpRequestException($"{url}: {e.HttpStatusCode}"));
            };
            WebView.CoreWebView2.NavigationCompleted += completed;
            // The handler is attached before Navigate so that a quick completion is not missed.
            WebView.CoreWebView2.Navigate(url);
            return done.Task;
        }

        public void DisposeBrowser()
        {
            // The control is taken out of its parent before it is disposed.
            WebView.Parent?.Controls.Remove(WebView);
            WebView.Dispose();
        }
    }
}
