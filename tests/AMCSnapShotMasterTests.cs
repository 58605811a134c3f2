/*
 * Checks that AMCSnapShotMaster's GetAMCSnapAndNav turns the three nullable flags into two quoted
 * texts and passes the condition on as the last argument. The procedure's table comes back as
 * REFundSnapShotTable.
 */
using System.Data;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Xunit;

namespace Tests
{
    public class AMCSnapShotMasterTests
    {
        [Theory]
        [InlineData(true, true, true, "'Amc','EcrBSE'")]
        [InlineData(null, false, true, "'','FundglaEcrBSE'")]
        [InlineData(false, null, null, "'',''")]
        public void GetAMCSnapAndNavSendsTheFlagsAndTheQuotedCondition(bool? isAMCSnap, bool? isBSEType, bool? isFundglance, string flags)
        {
            Harness harness = new Harness();
            harness.Register("VMGold.dbo.spREAMCWiseSnapShot", delegate (object[] values)
            {
                return new DataTable[] { Harness.Table("AMC", values[0] + "/" + values[1]) };
            });
            DataSet result = new AMCSnapShotMaster(harness.DataLib()).ProcessReportDataEx(Harness.Parameters("IsAMCSnap", isAMCSnap,
                "IsBSEType", isBSEType, "IsFundglance", isFundglance, "Condition", "Name = 'O'Neil'"), "GetAMCSnapAndNav");
            // The expected row is the flags without quotes, joined by a slash: 'Amc','EcrBSE'
            // gives Amc/EcrBSE, and '','' gives a lone slash.
            Assert.Equal("REFundSnapShotTable:" + flags.Replace("'", "").Replace(",", "/"), Harness.Describe(result));
            Assert.Equal("VMGold.dbo.spREAMCWiseSnapShot(" + flags + ",'Name = 'O'Neil'')", harness.CallList());
        }
    }
}
