using System;
using System.ComponentModel;

namespace Obsalin
{
    public class LeadTarget
    {
        public int ExtId { get; set; }
        public string Title { get; set; }
        public string Data { get; set; }
        public string ToolCode { get; set; }
        public string SearchKeyword { get; set; }
        public bool IsDone { get; set; }

        public LeadTarget(int extId, string title, string data, string toolCode, string searchKeyword)
        {
            ExtId = extId;
            Title = title;
            Data = data;
            ToolCode = toolCode;
            SearchKeyword = searchKeyword;
        }
    }

    public class Lead
    {
        public int ExtId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Title { get; set; }
        [Browsable(false)]
        public bool IsSaved { get; set; }
    }

    public class Log
    {
        public DateTime Time { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }
    }

    public class AutotraderCoNzUserImages
    {
        public string url { get; set; }
    }

    public class AutotraderCoNzShowroomAddress
    {
        public string city { get; set; }
    }

    public class RsApi<T>
    {
        public T EntityList { get; set; }
    }

    public class Pluginsetting
    {
        public int id { get; set; }
        public string code { get; set; }
        public int enable { get; set; }
        public int user_id { get; set; }
        public string resource_url { get; set; }
    }

    public class Searchsetting
    {
        public int id { get; set; }
        public int user_id { get; set; }
        public int site { get; set; }
        public int enable { get; set; }
        public string url { get; set; }
        public string others { get; set; }
        public string grab_total { get; set; }
        public string grab_msg { get; set; }
        public DateTime? grab_time { get; set; }
    }
}

namespace Obsalin.Autotrader_Co_NZ.Entities.NRows
{
    public static class NRowsConstants
    {
        public const string SELECT_LISTING_TITLE = "//*[contains(@class, 'listing-title')]";
        public const string XPATH_ACTIONS_NEXT_PAGE = "//a[contains(@class, 'next-page')]";
        public const string CLASS_LAST_PAGE = "last-page";
    }
}
