using System;
using System.Data;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Stubs;

namespace Example
{
    /// <summary>
    /// Runs FundSnapShotMaster's GetFundSnapAndNav for the fund IDs given, on the SQL Server
    /// stand-in of stubs/, and prints each table of the result.
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            // With no IDs there would be no fund rows to run, so the usage line is printed and
            // nothing else happens.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: dotnet run --project example -- FUNDID [FUNDID ...]");
                return;
            }
            SqlServerStandIn server = new SqlServerStandIn();
            server.Procedures["VMGold.dbo.spREFundSnapShot"] = FundSnapShot;
            server.Procedures["VMGold.dbo.spREFundSnapShotNavGet"] = FundNav;

            DataTable funds = new DataTable();
            funds.Columns.Add("RowNo", typeof(int));
            funds.Columns.Add("FundID", typeof(int));
            foreach (string fundID in args)
            {
                // RowNo counts from 1 in argument order, so IDs 101 102 give rows (1, 101) and (2,
                // 102). A non-numeric ID makes int.Parse throw a FormatException before anything
                // runs.
                funds.Rows.Add(funds.Rows.Count + 1, int.Parse(fundID));
            }
            ProcessParameters parameters = new ProcessParameters();
            parameters.Add("TempFundTable", new DataView(funds));

            FundSnapShotMaster master = new FundSnapShotMaster(new DataLib(server, "Database=VMGold"));
            DataSet result = master.ProcessReportDataEx(parameters, "GetFundSnapAndNav");
            foreach (DataTable table in result.Tables)
            {
                Console.WriteLine(table.TableName);
                foreach (DataRow row in table.Rows)
                {
                    Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
                }
            }
        }

        /// <summary>
        /// spREFundSnapShot: one row with the fund's ID and a name.
        /// </summary>
        private static DataSet FundSnapShot(object[] arguments)
        {
            int fundID = Convert.ToInt32(arguments[0]);
            DataTable table = new DataTable();
            table.Columns.Add("FundID", typeof(int));
            table.Columns.Add("FundName", typeof(string));
            table.Rows.Add(fundID, "Fund " + fundID);
            DataSet result = new DataSet();
            result.Tables.Add(table);
            return result;
        }

        /// <summary>
        /// spREFundSnapShotNavGet: three dated NAV rows of the fund.
        /// </summary>
        private static DataSet FundNav(object[] arguments)
        {
            int fundID = Convert.ToInt32(arguments[0]);
            DataTable table = new DataTable();
            table.Columns.Add("FundID", typeof(int));
            table.Columns.Add("NavDate", typeof(string));
            table.Columns.Add("Nav", typeof(decimal));
            for (int day = 1; day <= 3; day++)
            {
                // Nav is 10 plus the fund ID's last two digits plus a quarter per day: fund 101 on
                // day 2 gives 10 + 1 + 0.50 = 11.50.
                table.Rows.Add(fundID, new DateTime(2024, 3, day).ToString("yyyy-MM-dd"), 10m + fundID % 100 + day * 0.25m);
            }
            DataSet result = new DataSet();
            result.Tables.Add(table);
            return result;
        }
    }
}
