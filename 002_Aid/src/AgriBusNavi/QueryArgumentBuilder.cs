/*
 * Builds a SQL-style WHERE clause with "?" placeholders, plus the argument list in matching order,
 * for local item queries. CreateFrom collects condition and value pairs for user, sync status and
 * demo flag, then joins them with AND.
 */
using Aid.AgriBusConnect;
using System;
using System.Collections.Generic;
using System.Text;

namespace Aid.AgriBusNavi
{
    public class QueryArgumentBuilder
    {
        /// <summary>
        /// Appends after any existing arguments; the order must match the order of the "?"
        /// placeholders.
        /// </summary>
        public void AddArgment(Object arg)
        {
            this.ArgumentList.Add(arg);
        }

        public void AddArgments(List<object> args)
        {
            this.ArgumentList.AddRange(args);
        }

        public bool HasCondition
        {
            get
            {
                return !string.IsNullOrEmpty(this.Condition);
            }
        }

        /// <summary>
        /// Returns a new array copy on each read.
        /// </summary>
        public Object[] Arguments
        {
            get
            {
                return ArgumentList.ToArray();
            }
        }

        /// <summary>
        /// With forDemo set to NotConsidered, the user filter is always added and neither ForDemo
        /// condition is. Example: ExcludeDeleteFlaged gives " WHERE ConnectUsername == ? AND
        /// SyncStatus &lt;&gt; ? " with arguments [username, Delete].
        /// </summary>
        public static QueryArgumentBuilder CreateFrom(FetchMode fetchMode, ConnectSession session)
        {
            var forDemo = ForDemo.NotConsidered;

            var kvList = new List<KeyValuePair<string, object>>();

            if (forDemo != ForDemo.Only)
            {
                kvList.Add(new KeyValuePair<string, object>("ConnectUsername == ?", session.CurrentUsername));
            }

            if (fetchMode == FetchMode.ExcludeDeleteFlaged)
            {
                kvList.Add(new KeyValuePair<string, object>("SyncStatus <> ?", Aid.AgriBusNavi.Sync.BehaviorOnSyncEnum.Delete));
            }
            if(forDemo == ForDemo.Only)
            {
                kvList.Add(new KeyValuePair<string, object>("ForDemo == ?", true));
            }

            if(forDemo == ForDemo.Except)
            {
                kvList.Add(new KeyValuePair<string, object>("ForDemo == ?", false));
            }

            var sb = new StringBuilder();

            var args = new List<object>();

            if (kvList.Count > 0)
            {
                sb.Append(" WHERE ");
                for (int k = 0; k < kvList.Count; ++k)
                {
                    sb.Append(kvList[k].Key).Append(" ");

                    // AND goes only between pairs, never after the last one.
                    if (k != kvList.Count - 1)
                    {
                        sb.Append("AND ");
                    }

                    // Values are added in the same order as their placeholders.
                    args.Add(kvList[k].Value);
                }
            }

            var queryArg = new QueryArgumentBuilder();
            queryArg.Condition = sb.ToString();
            queryArg.AddArgments(args);

            return queryArg;
        }

        private List<object> ArgumentList { get; set; } = new List<object>();

        public string Condition { get; internal set; } = "";
    }
}
