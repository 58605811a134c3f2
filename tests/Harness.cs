using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Stubs;

namespace Tests
{
    /// <summary>
    /// One stand-in server with database VMGold in use, and the calls that reached its
    /// procedures, each written as name(arguments) with strings quoted.
    /// </summary>
    internal class Harness
    {
        internal SqlServerStandIn Server = new SqlServerStandIn();
        internal List<string> Calls = new List<string>();

        internal DataLib DataLib()
        {
            return new DataLib(Server, "Database=VMGold");
        }

        /// <summary>
        /// Registers a procedure that records each call, then returns the tables computed from
        /// its arguments.
        /// </summary>
        internal void Register(string name, Func<object[], DataTable[]> results)
        {
            Server.Procedures[name] = delegate (object[] arguments)
            {
                Calls.Add(name + "(" + string.Join(",", arguments.Select(Render)) + ")");
                DataSet result = new DataSet();
                result.Tables.AddRange(results(arguments));
                return result;
            };
        }

        internal string CallList()
        {
            return string.Join(" ", Calls);
        }

        internal static ProcessParameters Parameters(params object[] namesAndValues)
        {
            ProcessParameters parameters = new ProcessParameters();
            for (int index = 0; index < namesAndValues.Length; index += 2)
            {
                parameters.Add((string)namesAndValues[index], namesAndValues[index + 1]);
            }
            return parameters;
        }

        internal static DataTable Table(string column, params object[] values)
        {
            DataTable table = new DataTable();
            table.Columns.Add(column, typeof(object));
            foreach (object value in values)
            {
                table.Rows.Add(value);
            }
            return table;
        }

        /// <summary>
        /// A view of the rows given, with columns C0, C1 and so on.
        /// </summary>
        internal static DataView View(params object[][] rows)
        {
            DataTable table = new DataTable();
            for (int column = 0; column < rows[0].Length; column++)
            {
                table.Columns.Add("C" + column, typeof(object));
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return new DataView(table);
        }

        /// <summary>
        /// TempFundTable: the fund IDs in column 1.
        /// </summary>
        internal static DataView Funds(params int[] fundIDs)
        {
            return View(fundIDs.Select(delegate (int fundID, int index) { return new object[] { index, fundID }; }).ToArray());
        }

        /// <summary>
        /// Each table as name:rows, the rows' values joined by spaces and the rows by commas.
        /// </summary>
        internal static string Describe(DataSet result)
        {
            return string.Join("|", result.Tables.Cast<DataTable>().Select(delegate (DataTable table)
            {
                return table.TableName + ":" + string.Join(",", table.Rows.Cast<DataRow>().Select(delegate (DataRow row) { return string.Join(" ", row.ItemArray); }));
            }));
        }

        private static string Render(object value)
        {
            if (value == null)
            {
                return "null";
            }
            return value is string ? "'" + value + "'" : Convert.ToString(value);
        }
    }
}
