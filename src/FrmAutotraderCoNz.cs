using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class FrmAutotraderCoNz : FrmWithCallBack
    {
        #region Methters
        private string GetCategoryId(string Category)
        {
            string parseData = "";
            if (Category == Module1.SERT("", 881305804))
            {
                parseData = Module1.SERT("", 1489975360);
            }
            else if (Category == Module1.SERT("门缸ꦕ汦汨ꦎ汯排排起障", 221265155))
            {
                parseData = Module1.SERT("1", 1143357079);
            }
            else if (Category == Module1.SERT("ㅱㅖㅍㄙㅖㅟㅟㅜㅋㅊ", 54276409))
            {
                parseData = Module1.SERT("ᢅᣟᣙᣏᣎᢇᣉᣋᣘᣙᢇᣌᣅᣘᢇᣙᣋᣆᣏᢅᣚᣘᣅᣇᣅᣙᢅ", 1677596842);
            }
            else if (Category == Module1.SERT("", 755790149))
            {
                parseData = Module1.SERT("\uF866\uF82C\uF83F\uF866", 914946121);
            }
            return parseData;
        }
        public void ShowWaiting(int inSecond)
        {
            var waiting = new WaitingState();
            waiting.form = this;
            waiting.inSecond = inSecond;
            Invoke(new Action(waiting.UpdateWaitingIndicator));
        }
        public void AddLog(string Message, string Category = "Info", bool AddToDebug = true)
        {
            Log?.AddData(ToolName, Message, Category, AddToDebug);
        }
        public void TranslateForm()
        {
            var current = BaseConfig<UiTextConfig>.Current;
            LblCategory.Text = current.Category;
            LblLimitResults.Text = current.LimitResults;
            LblData.Text = current.Data;
            LblSaveToList.Text = current.SaveToList;
            LblOptions.Text = current.Options;
            IsDebug.Text = current.IsDebug;
            IsLoadImages.Text = current.IsLoadImages;
            BtnProses.Text = current.Start;
            BtnContinue.Text = current.Continue;
            BtnExportToExcel.Text = current.ExportToExcel;
            BtnOtherOptions.Text = current.OtherOptions;
            BtnActions.Text = current.Actions;
            MnClearCache.Text = current.ClearCache;
            MnTest.Text = current.Test;
            TabProcess.Text = current.Process;
            TabResult.Text = current.Results;
            TabLogs.Text = current.Logs;
            Log?.Translate();
            Result?.Translate();
        }
        [AsyncStateMachine(typeof(IdleStateMachine))]
        [DebuggerStepThrough]
        public void ScrollAndNextPage()
        {
            var machine = new IdleStateMachine();
            machine.builder = AsyncVoidMethodBuilder.Create();
            machine.owner = this;
            machine.state = -1;
            machine.builder.Start(ref machine);
        }
        [AsyncStateMachine(typeof(CollectElementsStateMachine))]
        [DebuggerStepThrough]
        public Task<List<WebView2.DevTools.Dom.HtmlElement>> GetList()
        {
            var machine = new CollectElementsStateMachine();
            machine.builder = AsyncTaskMethodBuilder<List<WebView2.DevTools.Dom.HtmlElement>>.Create();
            machine.owner = this;
            machine.state = -1;
            machine.builder.Start(ref machine);
            return machine.builder.Task;
        }
        [AsyncStateMachine(typeof(EmptyStateMachine))]
        [DebuggerStepThrough]
        public void GetDetail()
        {
            var machine = new EmptyStateMachine();
            machine.Builder = AsyncVoidMethodBuilder.Create();
            machine.Owner = this;
            machine.State = -1;
            machine.Builder.Start(ref machine);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
