/*
 * Reads the listing rows of the results grid on the page open in the WebView2 driver and turns
 * them into lead targets for the current session. It waits up to 30 seconds for the grid body,
 * then saves each row element with its outer HTML. Each saved HTML is parsed to get the row's
 * class string, from which a numeric id is taken, and the advertisement cell's text gives the
 * title. New targets are added until the session limit is reached.
 */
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
			// The last step reached is written into the error log, such as "GetList(7)", to show
			// where a failure happened.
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
							// LstStr and items are only filled together, so LstStr[i] stays the
							// HTML of items[i], which the loop below relies on.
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
						// Rows past the target limit add no targets but are still returned.
						if(Session.Targets.Count < Session.TargetLimit)
						{
							step = 6;
							string title = "";
							string rowHtml = LstStr[iCounter];
							AngleSharp.Html.Dom.IHtmlDocument rowDoc = Parser.ParseDocument(rowHtml);

							iCounter = iCounter + 1;
							step = 7;

							var divTags = rowDoc.GetElementsByClassName("property-row");
							if(divTags.Length > 0)
							{
								step = 8;
								var rowClass = divTags[0].GetAttribute("class");
								step = 9;

								var cell = await row.QuerySelectorAsync("td.advertisement-cell");
								if(cell != null)
								{
									title = await WebView2Helper.GetText(cell, "");
								}

								step = 10;
								if(string.IsNullOrEmpty(title) == false)
								{ 
									// The listing id is the number taken from the row's class
									// string.
									int extId = Extensions.ExtractNumber(rowClass);
									
									// Ids already in Targets are skipped, so repeated calls do not
									// add a listing twice.
									if(Session.Targets.Where(w => w.ExtId == extId).Count() == 0)
									{
										Session.Targets.Add(new LeadTarget(extId, title, rowClass, ToolCode, Session.SearchKeyword));
									}
								}
								
							}
						}
						else
						{
							break; // stop when target limit is reached.
						}
						
					}

					Session.LastUpdate = DateTime.Now;
				}
				

			}

			catch (Exception ex)
			{
				// The error is logged, not rethrown, so the caller gets whatever rows were
				// collected before it.
				AddLog($"-->> GetList({step}) phase: {ex.Message}", "", true);
			}


			return items;
		}
	}

}
