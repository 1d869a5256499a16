using MySqlConnector;
using Newtonsoft.Json.Linq;
using Serenity.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace Obsalin
{
    public class Database
    {
        private static T Run<T>(string sql, object[] values, Func<MySqlCommand, T> action)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["Database"].ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                return action(command);
            }
        }

        public int ExecuteSql(string sql, params object[] values) => Run(sql, values, c => c.ExecuteNonQuery());

        public List<T> Query<T>(string sql, params object[] values) => Run(sql, values, c =>
        {
            var rows = new JArray();
            using (var reader = c.ExecuteReader())
                while (reader.Read())
                    rows.Add(new JObject(Enumerable.Range(0, reader.FieldCount).Select(i => new JProperty(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i)))));
            return rows.ToObject<List<T>>();
        });
    }

    public class CrudService
    {
        public async Task<RsApi<List<Pluginsetting>>> List(ListRequest request) => new RsApi<List<Pluginsetting>> { EntityList = await List<Pluginsetting>(request) };

        public Task<List<T>> List<T>(ListRequest request)
        {
            var where = new List<string>();
            var values = new List<object>();
            string Param(object value)
            {
                values.Add(value);
                return "@p" + (values.Count - 1);
            }
            foreach (var filter in request.EqualityFilter ?? new Dictionary<string, object>())
            {
                if (filter.Key.EndsWith("_not_like"))
                    where.Add($"{filter.Key.Substring(0, filter.Key.Length - 9)} not like {Param(filter.Value)}");
                else if (filter.Value is IEnumerable list && !(filter.Value is string))
                    where.Add($"{filter.Key} in ({string.Join(", ", list.Cast<object>().Select(Param))})");
                else
                    where.Add($"{filter.Key} = {Param(filter.Value)}");
            }
            string sql = $"select * from {typeof(T).Name.ToLower()}" + (where.Count > 0 ? " where " + string.Join(" and ", where) : "");
            return Task.Run(() => new Database().Query<T>(sql, values.ToArray()));
        }
    }
}
