/*
 * A shared harness that, on first use, starts the Python site server and an STA thread running a
 * Windows Forms message loop. Tests then marshal every form access onto that thread through Run.
 * Open writes the saved session and launches the tool from the main menu, and Start checks lists
 * and presses Start. Until polls a condition on the UI thread, so tests can wait out asynchronous
 * runs. Parallel tests are turned off, as all of them share this one thread, server and database.
 */
using Newtonsoft.Json;
using Obsalin;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    /// <summary>Runs the program's forms on one UI thread beside the site stand-in and the database.</summary>
    public static class Ui
    {
        /// <summary>
        /// Read from the app config; its port is also the port the site server is started on.
        /// </summary>
        public static readonly string Site = ConfigurationManager.AppSettings["SiteUrl"];
        private static Control host;

        static Ui()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "site.py"))) dir = Path.GetDirectoryName(dir);
            Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(dir, "stubs", "site.py")}\" {new Uri(Site).Port}") { UseShellExecute = false });
            var ready = new ManualResetEventSlim();
            Control control = null;
            var thread = new Thread(() =>
            {
                // The Windows Forms context makes awaits begun on this thread resume on it.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                control = new Control();
                // Reading Handle creates the control's window handle, which Invoke needs, and
                // ready is set only after that.
                control.Handle.ToString();
                ready.Set();
                // Application.Run without a form keeps the loop alive; as a background thread it
                // does not keep the test process from exiting.
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            host = control;
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Invoke blocks until the delegate finishes on the UI thread and rethrows its exception
        /// here.
        /// </summary>
        public static T Run<T>(Func<T> func) => (T)host.Invoke(func);

        public static void Run(Action action) => host.Invoke(action);

        public static void Until(Func<bool> condition, int seconds = 60)
        {
            // The condition runs on the UI thread every 100 ms; after the limit, 60 seconds by
            // default, a TimeoutException ends the wait.
            for (var end = DateTime.Now.AddSeconds(seconds); !Run(condition); Thread.Sleep(100))
                if (DateTime.Now > end) throw new TimeoutException();
        }

        public static T Get<T>(object owner, string name)
        {
            // Searches from the runtime type upward, because GetField does not return private
            // fields declared on base types. If no type declares the field, type becomes null
            // after object and the lookup throws NullReferenceException.
            for (var type = owner.GetType(); ; type = type.BaseType)
                if (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo field) return (T)field.GetValue(owner);
        }

        public static void Click(Form form, string button) => Run(() => Get<Button>(form, button).PerformClick());

        public static List<Lead> Results(FrmAutotraderCoNz tool) => Run(() => Get<UcGrid<Lead>>(tool, "Result").Datas.ToList());

        public static List<string> Logs(FrmAutotraderCoNz tool) => Run(() => Get<UcLog>(tool, "Log").Datas.Select(l => l.Message).ToList());

        /// <summary>
        /// Unlike its neighbours this does not marshal, so it is only used inside Run or Until.
        /// </summary>
        public static TreeNodeCollection Lists(FrmAutotraderCoNz tool) => Get<TreeView>(tool, "SaveToList").Nodes;

        /// <summary>Closes every window, writes the tool's saved session and opens the tool from the main window.</summary>
        public static FrmAutotraderCoNz Open(Action<AppSession> setup = null, Func<string, string> reply = null)
        {
            // ToList copies the open forms first, since disposing a form removes it from
            // Application.OpenForms.
            Run(() => Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Dispose()));
            // All intervals are zero, so runs in tests do not pause between lists, pages or
            // details.
            var session = new AppSession("AutotraderCoNz", "Autotrader.co.nz", new AppSettings { IntervalListMin = 0, IntervalListMax = 0, IntervalNextPageMin = 0, IntervalNextPageMax = 0, IntervalDetailMin = 0, IntervalDetailMax = 0 });
            setup?.Invoke(session);
            // Setup changes are written before the tool opens, and the tests rely on the tool
            // reading this file then.
            File.WriteAllText(Path.Combine(Application.StartupPath, "AutotraderCoNz.session.json"), JsonConvert.SerializeObject(session));
            // Without a reply function every prompt is answered with an empty string.
            UIForm.Reply = reply ?? (message => "");
            var tool = Run(() =>
            {
                var menu = new FrmMenu();
                menu.Show();
                menu.OpenTool();
                return Application.OpenForms.OfType<FrmAutotraderCoNz>().Single();
            });
            // The tool counts as open only once its browser core exists.
            Until(() => tool.Browser?.WebView.CoreWebView2 != null);
            return tool;
        }

        public static void Start(FrmAutotraderCoNz tool, string limit, int lists = 1)
        {
            Until(() => Lists(tool).Count >= lists);
            Run(() =>
            {
                // The first nodes up to the lists count are checked and the rest cleared, so lists
                // 0 checks none.
                foreach (TreeNode node in Lists(tool)) node.Checked = node.Index < lists;
                Get<ComboBox>(tool, "LimitResults").Text = limit;
            });
            Click(tool, "BtnProses");
        }

        /// <summary>
        /// Both conditions must hold: the button label is back to Start and the session is no
        /// longer processing.
        /// </summary>
        public static void Stopped(FrmAutotraderCoNz tool) => Until(() => Get<Button>(tool, "BtnProses").Text == "Start" && !tool.Session.IsProcessing);

        /// <summary>
        /// Empties the tables and reseeds lists 1 Dealers and 2 Private sellers, which the tests
        /// check against.
        /// </summary>
        public static void ClearDatabase() => new Database().ExecuteSql("delete from lead; delete from leadlist; delete from pluginsetting; delete from searchsetting; insert into leadlist (id, name) values (1, 'Dealers'), (2, 'Private sellers')");
    }
}
