/*
 * Runs FundSnapShotMaster against the test Harness and pins, for each method name, which
 * procedures are called on which database with which arguments, and how the returned tables are
 * named. FundSnapShotType picks which parts run, IsMobi adds date arguments, and AppDBName and
 * IsWMPRO move calls between databases. A failing dated NAV call is expected to be followed by an
 * undated one.
 */
using System;
using System.Data;
using System.Globalization;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace Tests
{
    public class FundSnapShotMasterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with its own Harness and
        /// no procedures or calls left over from another.
        /// </summary>
        private Harness harness = new Harness();

        /// <summary>
        /// Names and values alternate in namesAndValues, in the form Harness.Parameters takes them.
        /// </summary>
        private DataSet Run(string methodName, params object[] namesAndValues)
        {
            return new FundSnapShotMaster(harness.DataLib()).ProcessReportDataEx(Harness.Parameters(namesAndValues), methodName);
        }

        /// <summary>
        /// The snapshot gives two rows and a second table of the fund, the NAV two rows; the NAV
        /// call fails when it is dated for fund 102.
        /// </summary>
        private void RegisterSnapAndNav()
        {
            harness.Register("VMGold.dbo.spREFundSnapShot", delegate (object[] arguments)
            {
                return new DataTable[] { Harness.Table("Snap", arguments[0] + "a", arguments[0] + "b"), Harness.Table("Extra", arguments[0]) };
            });
            harness.Register("VMGold.dbo.spREFundSnapShotNavGet", delegate (object[] arguments)
            {
                // More than one argument means the dated mobile form of the call. So only fund
                // 102's dated call fails, and its undated call still returns rows.
                if (arguments.Length > 1 && (int)arguments[0] == 102)
                {
                    throw new InvalidOperationException("The dated call failed.");
                }
                return new DataTable[] { Harness.Table("Nav", arguments[0] + "/1", arguments[0] + "/2") };
            });
        }

        /// <summary>
        /// Without FundSnapShotType both procedures run for each fund in turn. Type 1 runs only the
        /// snapshot and type 2 only the NAV call, and the NAV rows of all funds end up in one
        /// REFundSnapNavTable.
        /// </summary>
        [Theory]
        [InlineData(null, "Table:101a,101b,102a|REFundSnapNavTable:101/1,101/2,102/1,102/2|Table1:102",
            "VMGold.dbo.spREFundSnapShot(101) VMGold.dbo.spREFundSnapShotNavGet(101) VMGold.dbo.spREFundSnapShot(102) VMGold.dbo.spREFundSnapShotNavGet(102)")]
        [InlineData(1, "Table:101a,101b,102a|Table1:102", "VMGold.dbo.spREFundSnapShot(101) VMGold.dbo.spREFundSnapShot(102)")]
        [InlineData(2, "REFundSnapNavTable:101/1,101/2,102/1,102/2", "VMGold.dbo.spREFundSnapShotNavGet(101) VMGold.dbo.spREFundSnapShotNavGet(102)")]
        public void GetFundSnapAndNavMergesEveryFundByType(int? fundSnapShotType, string tables, string calls)
        {
            RegisterSnapAndNav();
            DataSet result = fundSnapShotType == null
                ? Run("GetFundSnapAndNav", "TempFundTable", Harness.Funds(101, 102))
                : Run("GetFundSnapAndNav", "TempFundTable", Harness.Funds(101, 102), "FundSnapShotType", fundSnapShotType);
            Assert.Equal(tables, Harness.Describe(result));
            Assert.Equal(calls, harness.CallList());
        }

        [Fact]
        public void GetFundSnapAndNavSendsMobileDatesAndFallsBackToTheUndatedCall()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The test sets the culture to invariant so the expected month text such as Mar is
            // fixed. The finally block puts the old culture back for other tests.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                RegisterSnapAndNav();
                DataSet result = Run("GetFundSnapAndNav", "TempFundTable", Harness.Funds(101, 102), "IsMobi", 1,
                    "NavStartDate", new DateTime(2024, 3, 5), "NavEndDate", new DateTime(2024, 4, 10));
                Assert.Equal("Table:101a,101b,102a|REFundSnapNavTable:101/1,101/2,102/1,102/2|Table1:102", Harness.Describe(result));
                // Each dated call sends the fund, IsMobi 1 and both dates as dd/MMM/yyyy text.
                // Fund 102's dated call throws, so one more undated call for 102 follows, and the
                // tables come out as in the undated run.
                Assert.Equal("VMGold.dbo.spREFundSnapShot(101) VMGold.dbo.spREFundSnapShotNavGet(101,1,'05/Mar/2024','10/Apr/2024') "
                    + "VMGold.dbo.spREFundSnapShot(102) VMGold.dbo.spREFundSnapShotNavGet(102,1,'05/Mar/2024','10/Apr/2024') "
                    + "VMGold.dbo.spREFundSnapShotNavGet(102)", harness.CallList());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("GetBenchmarkReturn", "spREFundSnapShotBenchmarkReturns", "REBenchmarkReturnsTable", "")]
        [InlineData("GetDividendHistory", "spREFundSnapShotDividendHistory", "REDividendHistoryTable", "101")]
        [InlineData("GetSIPReturn", "spGetSIPReturn", "RESIPReturnsTable", "101")]
        [InlineData("GetEquityDebtAllocation", "spGetEquityDebtAssetAllocation", "REEquityDebtAllocationTable", "101")]
        public void SingleTableJobsReadTheFirstFund(string methodName, string procedure, string table, string arguments)
        {
            // Every row written names the arguments received, so the expected text shows that the
            // benchmark call gets none and the other three get only the first fund, 101.
            harness.Register("VMGold.dbo." + procedure, delegate (object[] values)
            {
                return new DataTable[] { Harness.Table("Value", "of(" + string.Join(",", values) + ")", "next") };
            });
            DataSet result = Run(methodName, "TempFundTable", Harness.Funds(101, 102));
            Assert.Equal("REFundSnapShotDataSet", result.DataSetName);
            Assert.Equal(table + ":of(" + arguments + "),next", Harness.Describe(result));
            Assert.Equal("VMGold.dbo." + procedure + "(" + arguments + ")", harness.CallList());
        }

        [Theory]
        [InlineData("[My]]Db]")]
        [InlineData("My]Db")]
        public void AppDBNameIsBracketQuoted(string appDBName)
        {
            harness.Register("My]Db.dbo.spREFundSnapShotBenchmarkReturns", delegate (object[] values)
            {
                return new DataTable[] { Harness.Table("Value", "return") };
            });
            DataSet result = Run("GetBenchmarkReturn", "AppDBName", appDBName);
            Assert.Equal("REBenchmarkReturnsTable:return", Harness.Describe(result));
            Assert.Equal("My]Db.dbo.spREFundSnapShotBenchmarkReturns()", harness.CallList());
        }

        [Theory]
        [InlineData(null, "REFundCompanyWiseTable:c7|AllFundCompanyWiseTable:all|REFundSnapSectorTable:s7|AllSectWiseTable:all",
            "VMGold.dbo.spREFundSnapShotCompanyWise(7,1) VMGold.dbo.spREFundSnapShotSectorWise(7)")]
        [InlineData(4, "REFundCompanyWiseTable:c7|AllFundCompanyWiseTable:all", "VMGold.dbo.spREFundSnapShotCompanyWise(7,1)")]
        [InlineData(5, "REFundSnapSectorTable:s7|AllSectWiseTable:all", "VMGold.dbo.spREFundSnapShotSectorWise(7)")]
        [InlineData(3, "", "")]
        public void GetFundSectAndCompNamesTheTablesOfEachType(int? fundSnapShotType, string tables, string calls)
        {
            harness.Register("VMGold.dbo.spREFundSnapShotCompanyWise", delegate (object[] values)
            {
                return new DataTable[] { Harness.Table("Company", "c" + values[0]), Harness.Table("Company", "all") };
            });
            harness.Register("VMGold.dbo.spREFundSnapShotSectorWise", delegate (object[] values)
            {
                return new DataTable[] { Harness.Table("Sector", "s" + values[0]), Harness.Table("Sector", "all") };
            });
            // Type 4 runs only the company call, type 5 only the sector call, no type both, and
            // type 3 neither, which leaves no tables and no calls.
            DataSet result = fundSnapShotType == null
                ? Run("GetFundSectAndComp", "FundID", 7, "IsMobi", 1)
                : Run("GetFundSectAndComp", "FundID", 7, "IsMobi", 1, "FundSnapShotType", fundSnapShotType);
            Assert.Equal(tables, Harness.Describe(result));
            Assert.Equal(calls, harness.CallList());
        }

        [Theory]
        [InlineData(null, "VMGSys")]
        [InlineData(true, "VMGold")]
        public void GetSchemeBasketDataSendsItsDefaults(bool? isWMPRO, string database)
        {
            foreach (string name in new string[] { "VMGSys", "VMGold" })
            {
                harness.Register(name + ".dbo.spGetSchemeBasket", delegate (object[] values)
                {
                    return new DataTable[] { Harness.Table("Scheme", "period " + values[2]) };
                });
            }
            // Without IsWMPRO the call goes to VMGSys, and with IsWMPRO true to VMGold. The six
            // default arguments are the same either way.
            DataSet result = isWMPRO == null ? Run("GetSchemeBasketData") : Run("GetSchemeBasketData", "IsWMPRO", isWMPRO);
            Assert.Equal("Table:period 3m", Harness.Describe(result));
            Assert.Equal(database + ".dbo.spGetSchemeBasket(0,-1,'3m',0,-1,0)", harness.CallList());
        }

        [Fact]
        public void GetFundSnapShotDataWMPROSendsItsDefaults()
        {
            harness.Register("VMGold.dbo.spGetFundRetuVal", delegate (object[] values)
            {
                return new DataTable[] { Harness.Table("Fund", "rows " + values[13]), Harness.Table("Count", 1) };
            });
            // AppDBName Other does not move this call. It still goes to VMGold with fifteen
            // default arguments, the fourteenth being 0.
            DataSet result = Run("GetFundSnapShotDataWMPRO", "AppDBName", "Other");
            Assert.Equal("Table:rows 0|Table1:1", Harness.Describe(result));
            Assert.Equal("VMGold.dbo.spGetFundRetuVal(null,'','','',null,null,'','','','','','','',0,'O')", harness.CallList());
        }

        [Fact]
        public void GetNewFundOfferRunsWithoutParameters()
        {
            harness.Register("VMGSys.dbo.spGetNewFundOffer", delegate (object[] values)
            {
                return new DataTable[] { Harness.Table("Offer", "offers " + values.Length) };
            });
            // No parameters at all still gives a call to VMGSys with an empty argument list.
            Assert.Equal("Table:offers 0", Harness.Describe(Run("GetNewFundOffer")));
            Assert.Equal("VMGSys.dbo.spGetNewFundOffer()", harness.CallList());
        }
    }
}
