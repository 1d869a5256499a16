// Stand-in for Serenity.Services (not served): the list request with its equality filter.
using System.Collections.Generic;

namespace Serenity.Services
{
    public class ListRequest
    {
        public Dictionary<string, object> EqualityFilter { get; set; }
    }
}
