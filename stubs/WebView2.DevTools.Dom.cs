// Stand-in for WebView2.DevTools.Dom (not served): reads the stand-in browser's current page through HtmlAgilityPack.
using HtmlAgilityPack;
using Microsoft.Web.WebView2.Core;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace WebView2.DevTools.Dom
{
    public static class DevToolsContextExtensions
    {
        public static Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this CoreWebView2 core) => Task.FromResult(new WebView2DevToolsContext(core));
    }

    public class WebView2DevToolsContext
    {
        internal readonly CoreWebView2 Core;

        internal WebView2DevToolsContext(CoreWebView2 core) { Core = core; }

        public Task<HtmlElement[]> XPathAsync(string xpath)
        {
            var document = new HtmlDocument();
            document.LoadHtml(Core.Html);
            var nodes = document.DocumentNode.SelectNodes(xpath) ?? Enumerable.Empty<HtmlNode>();
            return Task.FromResult(nodes.Select(n => new HtmlElement(this, n)).ToArray());
        }

        public Task DisposeAsync() => Task.CompletedTask;
    }

    public class HtmlElement
    {
        private readonly WebView2DevToolsContext context;
        private readonly HtmlNode node;

        internal HtmlElement(WebView2DevToolsContext context, HtmlNode node)
        {
            this.context = context;
            this.node = node;
        }

        public Task<string> GetOuterHtmlAsync() => Task.FromResult(node.OuterHtml);

        public Task<string> GetInnerTextAsync() => Task.FromResult(HtmlEntity.DeEntitize(node.InnerText));

        public Task<string> GetClassNameAsync() => Task.FromResult(node.GetAttributeValue("class", ""));

        /// <summary>
        /// Does nothing in this stub, whereas the library scrolls the element into view in the live
        /// page.
        /// </summary>
        public Task ScrollIntoViewIfNeededAsync() => Task.CompletedTask;

        /// <summary>Takes selectors of the form tag.class.class.</summary>
        public Task<HtmlElement> QuerySelectorAsync(string selector)
        {
            var parts = selector.Split('.');
            var found = node.SelectSingleNode(".//" + (parts[0] == "" ? "*" : parts[0]) + string.Concat(parts.Skip(1).Select(c => $"[contains(concat(' ', @class, ' '), ' {c} ')]")));
            return Task.FromResult(found == null ? null : new HtmlElement(context, found));
        }

        /// <summary>
        /// This stub only loads the element's href and does nothing without one, whereas the
        /// library clicks the element in the page.
        /// </summary>
        public Task ClickAsync()
        {
            string href = node.GetAttributeValue("href", null);
            return href == null ? Task.CompletedTask : context.Core.LoadAsync(new Uri(new Uri(context.Core.Source), HtmlEntity.DeEntitize(href)).ToString());
        }
    }
}
