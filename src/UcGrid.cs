/*
 * A grid whose Datas list callers edit directly, setting AdaPerubahan to flag a change. A 500 ms
 * timer rebinds a fresh copy of the list and translates the headers, so many adds between ticks
 * cause a single refresh. UcLog adds timestamped entries the same way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin
{
    public class UcGrid<T> : DataGridView
    {
        public List<T> Datas = new List<T>();
        public bool AdaPerubahan;

        public UcGrid()
        {
            Dock = DockStyle.Fill;
            ReadOnly = true;
            AllowUserToAddRows = false;
            var timer = new Timer { Interval = 500, Enabled = true };
            timer.Tick += (s, e) =>
            {
                if (!AdaPerubahan) return;
                AdaPerubahan = false;
                // A fresh list is bound on each tick, so the grid shows a snapshot rather than the
                // live Datas list.
                DataSource = Datas.ToList();
                Translate();
            };
            Disposed += (s, e) => timer.Dispose();
        }

        public void ClearData()
        {
            Datas.Clear();
            AdaPerubahan = true;
        }

        public void Translate()
        {
            foreach (DataGridViewColumn column in Columns)
                column.HeaderText = typeof(UiTextConfig).GetProperty(column.DataPropertyName)?.GetValue(UiTextConfig.Current) as string ?? column.HeaderText;
        }
    }

    public class UcLog : UcGrid<Log>
    {
        public void AddData(string toolName, string message, string category, bool addToDebug)
        {
            Datas.Add(new Log { Time = System.DateTime.Now, Category = category, Message = message });
            AdaPerubahan = true;
            if (addToDebug) App.Debug($"{toolName}: {message}", category);
        }
    }
}
