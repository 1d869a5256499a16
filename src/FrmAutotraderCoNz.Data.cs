using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Z.ExtensionMethods;

namespace Obsalin
{
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly CrudService service = new CrudService();
        private int WaitingLeft;

        private class WaitingState
        {
            public FrmAutotraderCoNz form;
            public int inSecond;

            public void UpdateWaitingIndicator()
            {
                form.WaitingLeft = inSecond;
                form.Waiting.Text = $"{UiTextConfig.Current.Waiting} {inSecond}";
                form.Waiting.Visible = inSecond > 0;
                form.TimerWaiting.Enabled = inSecond > 0;
            }
        }

        private void TimerWaiting_Tick(object sender, EventArgs e)
        {
            WaitingLeft -= 1;
            if (WaitingLeft <= 0) HideWaitingIndicator();
            else Waiting.Text = $"{UiTextConfig.Current.Waiting} {WaitingLeft}";
        }

        public override string SearchUrl => ConfigurationManager.AppSettings["SiteUrl"] + GetCategoryId(Session.Category);

        public override void OnBrowserReady() => ApplyFilterUrls();

        public override async void OnDriverLoaded()
        {
            BtnProses.Enabled = true;
            if (Session.LastProcess == "StartProcess") await ScrollAndNextPage();
        }

        private void StopScrape()
        {
            HideWaitingIndicator();
            SaveToDb();
            AddLog($"{UiTextConfig.Current.Finished} {UiTextConfig.Current.Inserted}: {Session.JmlInsert}, {UiTextConfig.Current.Updated}: {Session.JmlUpdate}, {UiTextConfig.Current.Ignored}: {Session.JmlIgnored}", "stats");
            ApplyStoppedState();
        }

        private void SaveToDb()
        {
            try
            {
                var db = new Database();
                foreach (var lead in Result.Datas.Where(l => !l.IsSaved).ToList())
                {
                    foreach (var listId in Session.ListIds)
                    {
                        var values = new object[] { lead.Name, lead.Phone, lead.Title, listId, ToolCode, lead.ExtId };
                        if (db.ExecuteSql("update lead set name=@p0, phone=@p1, title=@p2, updated_at=now() where list_id=@p3 and tool_code=@p4 and ext_id=@p5", values) > 0)
                            Session.JmlUpdate += 1;
                        else if (db.ExecuteSql("insert into lead (name, phone, title, list_id, tool_code, ext_id, updated_at) values (@p0, @p1, @p2, @p3, @p4, @p5, now())", values) > 0)
                            Session.JmlInsert += 1;
                    }
                    lead.IsSaved = true;
                }
            }
            catch (Exception ex)
            {
                AddLog("SaveToDb: " + ex.Message, "error", true);
            }
        }

        private async Task SetDataList(bool showTip)
        {
            var lists = await Task.Run(() => new Database().Query<Dictionary<string, object>>("select id, name from leadlist order by id"));
            SaveToList.Nodes.Clear();
            foreach (var list in lists)
                SaveToList.Nodes.Add($"{list["id"]}", $"{list["name"]}").Checked = Session.ListIds.Contains($"{list["id"]}");
            if (showTip) UIMessageTip.ShowOk(UiTextConfig.Current.Successfully);
        }

        private async void BtnAddList_Click(object sender, EventArgs e)
        {
            string name = "";
            if (!this.ShowInputStringDialog(ref name, true, UiTextConfig.Current.ListName)) return;
            try
            {
                new Database().ExecuteSql("insert into leadlist (name) values (@p0)", name);
                await SetDataList(true);
            }
            catch (Exception ex)
            {
                AddLog("BtnAddList: " + ex.Message, "error", true);
            }
        }

        private void BtnExportToExcel_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = ToolCode + ".csv" })
                if (dialog.ShowDialog(this) == DialogResult.OK) ExportToExcel(dialog.FileName);
        }

        internal void ExportToExcel(string fileName)
        {
            var rows = Result.Datas.Select(l => new object[] { l.ExtId, l.Name, l.Phone, l.Title })
                .Select(r => string.Join(",", r.Select(v => "\"" + $"{v}".Replace("\"", "\"\"") + "\"")));
            File.WriteAllLines(fileName, new[] { "ExtId,Name,Phone,Title" }.Concat(rows), Encoding.UTF8);
            UIMessageTip.ShowOk(UiTextConfig.Current.Successfully);
        }

        private async Task<RsApi<Pluginsetting>> LoginCake(Pluginsetting ps, bool saveData)
        {
            string password = string.IsNullOrEmpty(Session.Cfg.Password) ? "" : Session.Cfg.Password.DecryptRSA(Module1.SERT("", 505321345));
            var content = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", Session.Cfg.Username }, { "password", password }, { "remember", saveData ? "1" : "0" } });
            using (var response = await Http.PostAsync(ps.resource_url + "login", content))
            {
                AddLog($"{UiTextConfig.Current.Login} {ps.resource_url}: {(int)response.StatusCode}", response.IsSuccessStatusCode ? "stats" : "error", true);
                return new RsApi<Pluginsetting> { EntityList = response.IsSuccessStatusCode ? ps : null };
            }
        }

        private async Task LoadAccountData(List<Pluginsetting> accounts)
        {
            foreach (var ps in accounts)
            {
                var user = JsonConvert.DeserializeObject<AutotraderCoNzUser>(await Http.GetStringAsync($"{ps.resource_url}api/users/{ps.user_id}")).Data;
                AddLog($"{ps.user_id}: {user.name} {user.phone}", "stats", true);
            }
        }

        private async Task SearchGrabHandle(Searchsetting l)
        {
            await Browser.InitDriver(l.url);
            var items = await GetList();
            new Database().ExecuteSql("update searchsetting set grab_total=@p0, grab_msg='', grab_time=now() where id=@p1", items.Count, l.id);
            AddLog($"{l.url}: {items.Count}", "stats", true);
        }
    }
}
