/*
 * DOM helpers that return null or a default value instead of throwing. WaitElementSafe polls
 * FindElementSafe until an element appears or the timeout passes. GetText and ClearCache wrap
 * single calls on an element or the WebView.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public static class WebView2Helper
    {
        public static async Task<HtmlElement> WaitElementSafe(WebView2DevToolsContext driver, string xpath, bool isDebug, int timeout)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var element = await driver.FindElementSafe(xpath, false);
                if (element != null) return element;
                // The timeout is checked after each lookup, with 250 ms between lookups, so a
                // timeout of 1000 gives about five lookups and a timeout of 0 still gives one.
                if (watch.ElapsedMilliseconds >= timeout) break;
                await Task.Delay(250);
            }
            if (isDebug) App.Debug($"{xpath}: not found in {timeout} ms", "debug");
            return null;
        }

        public static async Task<HtmlElement> FindElementSafe(this WebView2DevToolsContext driver, string xpath, bool isDebug)
        {
            try
            {
                // Only the first match is returned. No match gives null, and so does any
                // exception, such as a malformed XPath.
                return (await driver.XPathAsync(xpath)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                if (isDebug) App.Debug($"{xpath}: {ex.Message}", "debug");
                return null;
            }
        }

        public static async Task<string> GetText(HtmlElement element, string defaultValue)
        {
            try
            {
                // Returns the trimmed inner text; any failure, including a null element, gives
                // defaultValue.
                return (await element.GetInnerTextAsync()).Trim();
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static async Task<string> ClearCache(Microsoft.Web.WebView2.WinForms.WebView2 webView)
        {
            // The URL is read before clearing so the caller can reload it; it is null when the
            // control has no Source.
            string url = webView.Source?.ToString();
            await webView.CoreWebView2.Profile.ClearBrowsingDataAsync();
            return url;
        }
    }
}
