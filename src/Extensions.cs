using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin
{
    public static class Extensions
    {
        public static int ExtractNumber(string text) => int.TryParse(Regex.Replace(text ?? "", @"\D", ""), out int number) ? number : 0;

        public static IEnumerable<TreeNode> Descendants(this TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Descendants()));

        public static async Task ForEachAsync<T>(this IEnumerable<T> source, Func<T, CancellationToken, Task> body)
        {
            foreach (var item in source) await body(item, CancellationToken.None);
        }
    }

    public class RandomGenerator
    {
        private static readonly Random random = new Random();

        public int RandomNumber(int min, int max)
        {
            lock (random) return random.Next(min, max + 1);
        }
    }

    public static class App
    {
        public static readonly List<Form> TranslateForms = new List<Form>();

        public static void Debug(string message, string category) => Console.WriteLine($"[{category}] {message}");
    }
}
