// Stand-in for the WebView2 renderer (its Edge runtime exists on Windows only): loads pages over HTTP with a cookie jar,
// refuses the requests its filters block, runs no script and draws no page; the control shows the address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2WebResourceContext { All }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
        public int HttpStatusCode { get; internal set; }
    }

    public class CoreWebView2WebResourceRequest
    {
        public string Uri { get; internal set; }
    }

    public class CoreWebView2WebResourceResponse
    {
        public int StatusCode { get; internal set; }
    }

    public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
    {
        public CoreWebView2WebResourceRequest Request { get; internal set; }
        public CoreWebView2WebResourceResponse Response { get; set; }
    }

    public class CoreWebView2Environment
    {
        /// <summary>
        /// Only the status code is kept; the content stream, reason phrase and headers are ignored,
        /// while the real method builds a response that carries all of them.
        /// </summary>
        public CoreWebView2WebResourceResponse CreateWebResourceResponse(Stream content, int statusCode, string reasonPhrase, string headers) => new CoreWebView2WebResourceResponse { StatusCode = statusCode };
    }

    public class CoreWebView2Profile
    {
        internal HttpClient Http = NewClient();

        private static HttpClient NewClient() => new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public Task ClearBrowsingDataAsync()
        {
            Http = NewClient();
            return Task.CompletedTask;
        }
    }

    public class CoreWebView2
    {
        private readonly List<Regex> filters = new List<Regex>();
        public CoreWebView2Environment Environment { get; } = new CoreWebView2Environment();
        public CoreWebView2Profile Profile { get; } = new CoreWebView2Profile();
        public string Source { get; private set; } = "";
        internal string Html = "";
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;

        /// <summary>
        /// The context argument is ignored, and only the address of a top-level navigation is ever
        /// tested. The real control filters by resource context and raises the event for
        /// subresources such as images and scripts too.
        /// </summary>
        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext context) => filters.Add(new Regex("^" + Regex.Escape(uri).Replace(@"\*", ".*") + "$"));

        public async void Navigate(string uri) => await LoadAsync(uri);

        internal async Task LoadAsync(string uri)
        {
            var result = new CoreWebView2NavigationCompletedEventArgs();
            var request = new CoreWebView2WebResourceRequestedEventArgs { Request = new CoreWebView2WebResourceRequest { Uri = uri } };
            if (filters.Any(f => f.IsMatch(uri))) WebResourceRequested?.Invoke(this, request);
            Source = uri;
            Html = "";
            if (request.Response != null) result.HttpStatusCode = request.Response.StatusCode;
            else
            {
                try
                {
                    using (var response = await Profile.Http.GetAsync(uri))
                    {
                        Html = await response.Content.ReadAsStringAsync();
                        result.HttpStatusCode = (int)response.StatusCode;
                        result.IsSuccess = response.IsSuccessStatusCode;
                    }
                }
                catch (Exception) { }
            }
            NavigationCompleted?.Invoke(this, result);
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Label
    {
        public CoreWebView2 CoreWebView2 { get; private set; }
        public Uri Source => string.IsNullOrEmpty(CoreWebView2?.Source) ? null : new Uri(CoreWebView2.Source);

        public Task EnsureCoreWebView2Async()
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2();
                CoreWebView2.NavigationCompleted += (s, e) => Text = $"{CoreWebView2.Source} ({e.HttpStatusCode})";
            }
            return Task.CompletedTask;
        }
    }
}
