/*
 * Drives the listing tool end to end through its window. Each test opens it with the helpers in
 * Ui, presses buttons on the UI thread, then polls the grid, log, lead lists and database until
 * they reach the expected state. xUnit builds a new instance per test, so the constructor clears
 * the database and reseeds the two lead lists before every test. The asserted numbers rest on the
 * site server's fixed pages, such as 20 listings with ids 2001 to 2020 for the default search.
 */
using Obsalin;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using Xunit;
using Z.ExtensionMethods;
using static Obsalin.Tests.Ui;

namespace Obsalin.Tests
{
    public class ToolTests
    {
        public ToolTests() => ClearDatabase();

        /// <summary>
        /// Reads the column named n from the first row, so every query passed in must alias its
        /// count as n.
        /// </summary>
        private static long Count(string sql) => Convert.ToInt64(new Database().Query<Dictionary<string, object>>(sql)[0]["n"]);

        [Fact]
        public void ToolWindowOpensWithItsTextsLogAndLists()
        {
            var tool = Open();
            // Waits until both seeded lists appear before comparing their names in order.
            Until(() => Lists(tool).Count == 2);
            Assert.Equal(new[] { "Dealers", "Private sellers" }, Run(() => Lists(tool).Cast<TreeNode>().Select(n => n.Text).ToArray()));
            Assert.Equal(new[] { "Start", "Other options" }, Run(() => new[] { Get<Button>(tool, "BtnProses").Text, Get<Button>(tool, "BtnOtherOptions").Text }));
            Until(() => Logs(tool).Contains("Ready to start"));

            // The reply hook answers the name prompt with Importers and any other message with
            // null; the new list must appear third, after the two seeded ones.
            UIForm.Reply = message => message == "Name of the new list" ? "Importers" : null;
            Click(tool, "BtnAddList");
            Until(() => Lists(tool).Count == 3 && Lists(tool)[2].Text == "Importers");
            // A list added straight to the database shows only after Refresh, which takes the
            // count to four.
            new Database().ExecuteSql("insert into leadlist (name) values (@p0)", "Exporters");
            Click(tool, "BtnRefreshList");
            Until(() => Lists(tool).Count == 4);
        }

        [Fact]
        public void RunCollectsBothPagesIntoTheCheckedListsThenUpdatesThem()
        {
            var tool = Open();
            string warning = null;
            // With no list checked, Start must only warn through the reply hook and leave the
            // session idle.
            UIForm.Reply = message => warning = message;
            Start(tool, "all", 0);
            Assert.Equal("Select a list before you start", warning);
            Assert.False(tool.Session.IsProcessing);

            // Two identical runs over both checked lists put 20 listings into each list. The first
            // run inserts 40 rows; the second finds the same ext ids and updates those 40 instead.
            for (int run = 0; run < 2; run++)
            {
                Start(tool, "all", 2);
                Stopped(tool);
                // The limit text all becomes a target limit of 5000000.
                Assert.Equal(5000000, tool.Session.TargetLimit);
                Assert.Equal(Enumerable.Range(2001, 20), Results(tool).Select(l => l.ExtId));
                Assert.Equal(run == 0 ? (40, 0) : (0, 40), (tool.Session.JmlInsert, tool.Session.JmlUpdate));
                Assert.Contains(run == 0 ? "Finished. Inserted: 40, Updated: 0, Ignored: 0" : "Finished. Inserted: 0, Updated: 40, Ignored: 0", Logs(tool));
            }
            Assert.Equal(40, Count("select count(*) n from lead"));
            // Listing 2001 is stored once per list, hence 2 rows with its parsed name and phone.
            Assert.Equal(2, Count("select count(*) n from lead where ext_id = 2001 and name = 'Harbour City Motors' and phone = '+6495550101'"));

            // Categories 1 and 2 of the combo box are expected to yield 24 and 20 listings.
            foreach (var (category, listings) in new[] { (1, 24), (2, 20) })
            {
                Run(() => Get<ComboBox>(tool, "Category").SelectedIndex = category);
                Start(tool, "all", 2);
                Stopped(tool);
                Assert.Equal(listings, Results(tool).Count);
            }
        }

        [Fact]
        public void RunKeepsToTheLimitThePhoneFormatAndSkipsLeadsWithoutPhone()
        {
            // The format 0{phoneNoCode} swaps the country code for a leading zero, so +6495550101
            // must come out as 095550101. With save-only-with-phone on, the one target of the 5
            // allowed that has no phone is ignored, leaving 4 results.
            var tool = Open(s => { s.Cfg.IsSaveOnlyHasPhone = true; s.Cfg.PhoneFormat = "0{phoneNoCode}"; });
            Start(tool, "5");
            Stopped(tool);
            Assert.Equal(5, tool.Session.Targets.Count);
            Assert.Equal(new[] { "095550101", "035550133", "0215550144", "045550155" }, Results(tool).Select(l => l.Phone));
            Assert.Equal(1, tool.Session.JmlIgnored);
        }

        [Fact]
        public void StopEndsARunThatGoes()
        {
            // A one-second detail interval keeps the run slow enough for Stop to land before all
            // 20 listings are taken.
            var tool = Open(s => { s.Cfg.IntervalDetailMin = 1; s.Cfg.IntervalDetailMax = 1; });
            Start(tool, "all");
            Until(() => Results(tool).Count >= 1);
            Click(tool, "BtnProses");
            Stopped(tool);
            int count = Results(tool).Count;
            // After stopping, 2.5 seconds pass and the grid count must not change; InRange with
            // equal bounds is an exact check.
            System.Threading.Thread.Sleep(2500);
            Assert.InRange(Results(tool).Count, count, count);
            // The stopped run kept fewer than 20 leads, and the database holds exactly the ones
            // shown.
            Assert.True(count < 20 && Count("select count(*) n from lead") == count);
        }

        [Fact]
        public void UnfinishedSessionContinuesOnYesAndStartsCleanOnNo()
        {
            // Builds a saved session that was still processing, with list 1 checked and three
            // targets, of which only 2001 is done and already in the results.
            void Unfinished(AppSession s)
            {
                s.IsProcessing = true;
                s.ListIds.Add("1");
                s.Targets.AddRange(new[] { 2001, 2003, 2004 }.Select(id => new LeadTarget(id, "car " + id, "", "AutotraderCoNz", "") { IsDone = id == 2001 }));
                s.Results.Add(new Lead { ExtId = 2001, Name = "Harbour City Motors" });
                s.Logs.Add(new Log { Message = "earlier run" });
            }
            var tool = Open(Unfinished);
            Until(() => Get<Button>(tool, "BtnContinue").Visible);
            Assert.Contains("earlier run", Logs(tool));
            // Continuing keeps the earlier result for 2001 and adds 2003 and 2004; all three must
            // end up saved in list 1.
            Click(tool, "BtnContinue");
            Stopped(tool);
            Assert.Equal(new[] { 2001, 2003, 2004 }, Results(tool).Select(l => l.ExtId));
            Assert.Equal(3, Count("select count(*) n from lead where list_id = 1"));

            string question = null;
            // A null reply to the continue question counts as no: targets and results are cleared
            // and the Continue button stays hidden.
            tool = Open(Unfinished, message => { question = message; return null; });
            Until(() => question != null && tool.Session.Targets.Count == 0);
            Assert.Equal("The last session of Autotrader.co.nz was not completed. Continue it?", question);
            Assert.Empty(Results(tool));
            Assert.False(Run(() => Get<Button>(tool, "BtnContinue").Visible));
        }

        [Fact]
        public void ExportWritesOneCsvRowPerLead()
        {
            var tool = Open();
            string file = Path.GetTempFileName();
            Run(() =>
            {
                // Every value is quoted and inner quotes are doubled, so Ann "A" becomes "Ann
                // ""A""". A comma stays inside its quotes, and a missing phone or title gives an
                // empty quoted field.
                Get<UcGrid<Lead>>(tool, "Result").Datas.AddRange(new[] { new Lead { ExtId = 1, Name = "Ann \"A\"", Phone = "+641" }, new Lead { ExtId = 2, Name = "Bo, B", Title = "Ute" } });
                tool.ExportToExcel(file);
            });
            Assert.Equal(new[] { "ExtId,Name,Phone,Title", "\"1\",\"Ann \"\"A\"\"\",\"+641\",\"\"", "\"2\",\"Bo, B\",\"\",\"Ute\"" }, File.ReadAllLines(file));
        }

        [Fact]
        public void SettingsAreStoredShownAgainAndBlockTheirUrls()
        {
            var tool = Open();
            FrmAutotraderCoNzSetting OpenSettings()
            {
                // BeginInvoke queues the click and returns at once, so the test thread is not held
                // while the click handler runs; the dialog is then found by polling the open
                // forms.
                Run(() => tool.BeginInvoke(new Action(() => Get<Button>(tool, "BtnOtherOptions").PerformClick())));
                Until(() => Application.OpenForms.OfType<FrmAutotraderCoNzSetting>().Any(f => f.Visible));
                return Run(() => Application.OpenForms.OfType<FrmAutotraderCoNzSetting>().Single());
            }
            TextBox Field(Form form, string name) => Get<TextBox>(form, name);
            var dialog = OpenSettings();
            Run(() =>
            {
                Field(dialog, "IntervalDetailMin").Text = "2";
                Field(dialog, "IntervalDetailMax").Text = "3";
                Field(dialog, "Username").Text = "dealer";
                Field(dialog, "Password").Text = "secret";
                // The pattern ends in a wildcard, so every address under blocked is refused while
                // open stays reachable.
                Field(dialog, "FilterUrls").Text = Site + "blocked*";
                ((Button)dialog.AcceptButton).PerformClick();
            });
            Until(() => dialog.IsDisposed);
            var cfg = tool.Session.Cfg;
            // The password is kept encrypted in the settings and must decrypt back to secret with
            // the same key.
            Assert.Equal((2, 3, "dealer", "secret"), (cfg.IntervalDetailMin, cfg.IntervalDetailMax, cfg.Username, cfg.Password.DecryptRSA(Module1.SERT("", 505321345))));
            Assert.NotEqual("secret", cfg.Password);
            // Saving also writes the settings into the session file on disk.
            Assert.Contains("\"IntervalDetailMax\": 3", File.ReadAllText(Path.Combine(Application.StartupPath, "AutotraderCoNz.session.json")));

            // A blocked navigation must fault within 10 seconds; a timeout alone would make Wait
            // return false, and no exception would reach ThrowsAny.
            Assert.ThrowsAny<Exception>(() => Run(() => tool.Browser.NavigateToAsync(Site + "blocked/1")).Wait(10000));
            Assert.True(Run(() => tool.Browser.NavigateToAsync(Site + "open/1")).Wait(10000));

            dialog = OpenSettings();
            Assert.Equal(new[] { "2", "3", "dealer", "secret" }, Run(() => new[] { "IntervalDetailMin", "IntervalDetailMax", "Username", "Password" }.Select(n => Field(dialog, n).Text).ToArray()));
            // Reset puts the intervals back to 1 and 5 and empties the user name.
            Run(() => Get<Button>(dialog, "BtnReset").PerformClick());
            Assert.Equal(new[] { "1", "5", "" }, Run(() => new[] { "IntervalDetailMin", "IntervalDetailMax", "Username" }.Select(n => Field(dialog, n).Text).ToArray()));
            Run(() => dialog.Close());
        }

        [Fact]
        public void ClearCacheReloadsThePageWithoutCookies()
        {
            var tool = Open();
            // Reads the visitor paragraph of the loaded page, giving null when the lookup yields
            // no element.
            string Visitor() => Run(() => tool.Driver.FindElementSafe("//p[@id='visitor']", false)).Result?.GetInnerTextAsync().Result;
            Run(() => tool.Browser.InitDriver()).Wait(10000);
            Run(() => tool.Browser.NavigateToAsync(Site)).Wait(10000);
            // The first load already reports returning; after Clear cache the page must reload
            // without cookies and report new.
            Assert.Equal("returning", Visitor());
            Run(() => Get<ToolStripMenuItem>(tool, "MnClearCache").PerformClick());
            Until(() => Visitor() == "new");
        }

        [Fact]
        public void TestGrabsTheSearchSettingsOfTheEnabledAccounts()
        {
            var db = new Database();
            // Only code NZ is enabled for user 1; NZ_dup is disabled and AU belongs to user 4.
            db.ExecuteSql("insert into pluginsetting (code, enable, user_id, resource_url) values ('NZ', 1, 1, @p0), ('NZ_dup', 0, 3, @p0), ('AU', 1, 4, @p0)", Site);
            // Six search settings on site 20005: rows 1, 2 and 6 are plain enabled rows for user
            // 1, row 3 carries extra options, row 4 is disabled and row 5 belongs to user 4.
            db.ExecuteSql("insert into searchsetting (id, user_id, site, enable, url, others) values (1, 1, 20005, 1, @p0, ''), (2, 1, 20005, 1, @p1, ''), (3, 1, 20005, 1, @p0, 'type_third=defaultCar'), (4, 1, 20005, 0, @p0, ''), (5, 4, 20005, 1, @p0, ''), (6, 1, 20005, 1, @p2, '')", Site + "?page=2", Site + "api/users/99", Site + "1");
            var tool = Open(s => { s.Cfg.Username = "dealer"; s.Cfg.Password = "secret".EncryptRSA(Module1.SERT("", 505321345)); });
            Run(() => Get<UISwitch>(tool, "ToggleSaveData1").Active = true);
            Run(() => Get<ToolStripMenuItem>(tool, "MnTest").PerformClick());
            // Exactly three rows must get a grab time: rows 1 and 6 with totals 8 and 12 and no
            // message, and row 2 with no total and a non-empty message.
            Until(() => Count("select count(*) n from searchsetting where grab_time is not null") == 3);
            var grabs = db.Query<Searchsetting>("select * from searchsetting where grab_time is not null order by id");
            Assert.Equal(new[] { (1, "8", ""), (2, "", "True"), (6, "12", "") }, grabs.Select(g => (g.id, g.grab_total, g.id == 2 ? $"{g.grab_msg != ""}" : g.grab_msg)));
            Assert.Contains($"Login {Site}: 200", Logs(tool));
            Assert.Contains("1: Harbour City Motors 09 555 0101", Logs(tool));
            // Rows 3 and 4 must leave no lead line in the log.
            Assert.DoesNotContain(Logs(tool), l => l.StartsWith("4:") || l.StartsWith("3:"));
        }
    }
}
