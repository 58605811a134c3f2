/*
 * Checks which dividend-history procedure DividendHistoryMaster calls for the EcrWealth flag and
 * which arguments it takes from the dividend view. Also checks that an unknown method name throws
 * the application's Exception in each master.
 */
using System.Data;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace Tests
{
    public class DividendHistoryMasterTests
    {
        [Theory]
        [InlineData(false, "VMGold.dbo.spGetDiviHis(11)")]
        [InlineData(true, "VMGold.dbo.spGetDiviHis_eCRWealth(11,12,13,14)")]
        public void GetDividendHistoryReadsTheFirstRow(bool ecrWealth, string call)
        {
            Harness harness = new Harness();
            foreach (string name in new string[] { "spGetDiviHis", "spGetDiviHis_eCRWealth" })
            {
                harness.Register("VMGold.dbo." + name, delegate (object[] values)
                {
                    return new DataTable[] { Harness.Table("Dividend", "paid " + values.Length) };
                });
            }
            // The view has two rows. The tests expect only the first row's values, 11 to 14, to be
            // sent, and never the second row's 21 to 24.
            DataView dividends = Harness.View(new object[] { 0, 11, 12, 13, 14 }, new object[] { 1, 21, 22, 23, 24 });
            DataSet result = new DividendHistoryMaster(harness.DataLib()).ProcessReportDataEx(ecrWealth
                ? Harness.Parameters("TempDividendTable", dividends, "EcrWealth", 1)
                : Harness.Parameters("TempDividendTable", dividends), "GetDividendHistory");
            // Each procedure writes its argument count, so 1 shows the plain call and 4 the
            // eCRWealth call.
            Assert.Equal("REDividendHistoryTable:paid " + (ecrWealth ? 4 : 1), Harness.Describe(result));
            Assert.Equal(call, harness.CallList());
        }

        [Fact]
        public void UnknownMethodNameThrowsInEachMaster()
        {
            Harness harness = new Harness();
            // GetBenchmarkReturns differs from the valid GetBenchmarkReturn by one letter, and
            // getDividendHistory below differs by case only, so names must match exactly.
            Assert.Throws<Bralerio.AppServices.Exception.Exception>(delegate () { new FundSnapShotMaster(harness.DataLib()).ProcessReportDataEx(Harness.Parameters(), "GetBenchmarkReturns"); });
            Assert.Throws<Bralerio.AppServices.Exception.Exception>(delegate () { new AMCSnapShotMaster(harness.DataLib()).ProcessReportDataEx(Harness.Parameters(), "GetAMCSnap"); });
            Assert.Throws<Bralerio.AppServices.Exception.Exception>(delegate () { new DividendHistoryMaster(harness.DataLib()).ProcessReportDataEx(Harness.Parameters(), "getDividendHistory"); });
        }
    }
}
