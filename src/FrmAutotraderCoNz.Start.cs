/*
 * Prepares the tool form and starts a run. SyncData loads the list data, waits for the browser
 * object that OnLoad creates, then initialises it. BtnProses_Click checks that a list is selected
 * and copies the form's choices into Session. It then locks the inputs, resets the counters that
 * ScrollAndNextPage reads, saves the session and opens the search page through InitDriver.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
		private async void SyncData(bool CallFromRefresh){
			int step = 0;
			try
			{
                step = 1;
                await SetDataList(false);
                step = 2;
                // 10000 ms polled every 100 ms gives at most 100 checks for Browser.
                int totalWaitMs = 10000;
                int tries=0;
                while(Browser==null&&tries<totalWaitMs/100){
                    await Task.Delay(100);
                    tries++;
            	}
                step = 3;
                // If Browser is still null after those checks, this call throws and the catch logs
                // it as step 3.
                await Browser.InitBrowser();
			}
			catch(Exception ex){
				AddLog($"{step} : {ex.Message}","", true);
			}
		}

		async void BtnProses_Click(object sender, EventArgs e)
		{
			int step = 0;

			try
			{
                step = 1;

			    // An empty SaveToList ends the click before any control is disabled or any session
			    // value is changed.
			    if (string.IsNullOrEmpty(SaveToList.Text))
			    {
				    ShowWarningDialog(Sunny.UI.BaseConfig<UiTextConfig>.Current.SelectListBeforeStart, false);
				    return;
			    }
			    step = 2;

			    BtnProses.Enabled = false;
			    step = 3;

			    Session.Category = Category.Text;
                Session.IsDebug = IsDebug.Checked;

                Session.IsLoadImage = IsLoadImages.Checked;
                step = 4;
                Session.LastProcess = "StartProcess";
                AddLog(Sunny.UI.BaseConfig<UiTextConfig>.Current.Starting,"FrmAutotraderCoNz", true);

                ((dynamic)FrmMenu).skeprogram(Account, "lblAccountCollapse");

                Log.ClearData();
                Result.ClearData();
                Session.Targets.Clear();
                // "all" becomes "5,000,000" and the commas are then removed, so TargetLimit is
                // 5000000. Text that is still not a number throws, and the catch logs it as step
                // 4.
                if (LimitResults.Text=="all") LimitResults.Text = "5,000,000";
                Session.SearchKeyword="";
                Session.Category = Category.Text;
                Session.TargetLimit = Convert.ToInt32(LimitResults.Text.Replace(",", ""));

                // ListIds takes the Name of every checked node at any depth, and ListIdsStr takes
                // their Text in the same order.
                Session.ListIds =SaveToList.Nodes
                    .Descendants()
                    .Where(n => n.Checked)
                    .Select(n => n.Name)
                    .ToList();
                Session.ListIdsStr =SaveToList.Nodes
                    .Descendants()
                    .Where(n => n.Checked)
                    .Select(n => n.Text)
                    .ToList();

	            Session.IsDebug = IsDebug.Checked;

                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnAddList.Enabled = false;
                BtnRefreshList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = false;
                BtnExportToExcel.Visible = Result.Datas.Count > 0;



		        // ScrollAndNextPage reads these values. Page and ScrollKe start at 1, and
		        // IsStopScroll false makes the first pass wait and scroll.
		        Session.Page =1;
                Session.ScrollKe=1;
                Session.IsProcessing = true;
                Session.IsStopScroll = false;
                BtnProses.Text = Sunny.UI.BaseConfig<UiTextConfig>.Current.Stop;
                Session.JmlInsert = 0;
                Session.JmlUpdate = 0;
                Session.JmlIgnored =0;
                step = 5;
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                Session.LastUpdate = DateTime.Now;
                // The session is written with IsProcessing already true, so a reload before the
                // run ends sets IsLastSessionNotCompleted.
                SaveSession(false);
                step = 6;

               // An empty url makes InitDriver navigate to SearchUrl before it creates Driver.
               await Browser.InitDriver("");
            }
            catch (Exception ex)
			{
				AddLog($"{step} - {ex.Message}",$"FrmAutotraderCoNz", true);
			}

		}

    }
}
