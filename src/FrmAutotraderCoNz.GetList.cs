using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;
using Sunny.UI;

namespace Obsalin

{
	public partial class FrmAutotraderCoNz : FrmWithCallBack
	{
		public async Task<List<HtmlElement>> GetList()
		{
			List<HtmlElement> items = new List<HtmlElement>();
			int step = 0;
			try
			{
				step = 1;
				Session.LastProcess = "";
				LstStr.Clear();
				step = 2;

				var elTable = await WebView2Helper.WaitElementSafe(Driver, "//*[contains(@class, 'grid')]/tbody", true, 30000); 

				var rows = await Driver.XPathAsync(@"//*[contains(@class, 'grid')]/tbody/*[contains(@class,'property-row standard-row')]"); 
				if(rows.Length > 0)
				{
					foreach (HtmlElement row in rows)
					{
						var outerHtml  = await row.GetOuterHtmlAsync();
						if(string.IsNullOrEmpty(outerHtml) == false)
						{
							LstStr.Add(outerHtml);
							items.Add(row);
						}
					}
				}

				step = 3;
				if(items.Count == 0)
				{
					AddLog(BaseConfig<UiTextConfig>.Current.NoResultStop, "", true);
				}
				else
				{
					step = 4;
					int iCounter = 0;
					foreach(var row in items)
					{
						step = 5;
						if(Session.Targets.Count < Session.TargetLimit)
						{
							step = 6;
							string outr = "";
							string strL = LstStr[iCounter];
							AngleSharp.Html.Dom.IHtmlDocument lstDoc = Parser.ParseDocument(strL);

							iCounter = iCounter + 1;
							step = 7;

							var divTags = lstDoc.GetElementsByClassName("property-row");
							if(divTags.Length > 0)
							{
								step = 8;
								var sData = divTags[0].GetAttribute("class");
								step = 9;

								var dd = await row.QuerySelectorAsync("td.advertisement-cell");
								if(dd != null)
								{
									outr = await WebView2Helper.GetText(dd, "");
								}

								step = 10;
								if(string.IsNullOrEmpty(outr) == false)
								{ 
									{ 
										int extId = Extensions.ExtractNumber(sData);
										
										if(Session.Targets.Where(w => w.ExtId == extId).Count() == 0)
										{
											Session.Targets.Add(new LeadTarget(extId, outr, sData, ToolCode, Session.SearchKeyword));
										}
									}
								}
								
								dd = null;
							}
							strL = null;
							outr = null;
							lstDoc = null;
							divTags = null;
						}
						else
						{
							break; // stop when target limit is reached.
						}
						
					}

					Session.LastUpdate = DateTime.Now;
				}
				rows = null;
				

			}

			catch (Exception ex)
			{
				AddLog($"-->> ExtractLeadsAsync({step}) phase: {ex.Message}", "", true);
			}


			return items;
		}
	}

}
