/*
 * Gives the report framework one entry point that maps a method-name string to the matching
 * FundSnapShot query and returns its DataSet. Each request builds a new FundSnapShot from the
 * stored DataLib.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    public class FundSnapShotMaster : IProcessReportDataEx, IProcessReportData
    {
        private DataLib dataLibrary = null;

        public FundSnapShotMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Returns null for every input; data comes only through ProcessReportDataEx.
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            return null;
        }


        public DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName)
        {
            FundSnapShot fss = null;
            try
            {
                fss = new FundSnapShot(dataLibrary);
                // Matching is exact and case-sensitive, and some keys differ from their targets:
                // "GetBenchmarkReturn" reaches GetBenchmarkReturns and "GetSIPReturn" reaches
                // GetSIPReturns.
                switch (methodName)
                {
                    case "GetFundSnapAndNav":
                        return fss.GetFundSnapAndNav(processParameters);
                    case "GetFundSectAndComp":
                        return fss.GetFundSectAndComp(processParameters);
                    case "GetBenchmarkReturn":
                        return fss.GetBenchmarkReturns(processParameters);
                    case "GetDividendHistory":
                        return fss.GetDividendHistory(processParameters);
                    case "GetSIPReturn":
                        return fss.GetSIPReturns(processParameters);
                    case "GetEquityDebtAllocation":
                        return fss.GetEquitDebtAllocation(processParameters);
                    case "GetFundSnapShotDataWMPRO":
                        return fss.GetFundSnapShotDataWMPRO(processParameters);
                    case "GetSchemeBasketData":
                        return fss.GetSchemeBasketData(processParameters);
                    case "GetNewFundOffer":
                        return fss.GetNewFundOffer(processParameters);
                    default:
                        // Any name not listed above, null included, lands here and throws instead
                        // of returning null.
                        throw new Bralerio.AppServices.Exception.Exception("Parameter missing or invalid, error occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MFREClient.ShortTermGainLoss.ProcessReportDataEx() ");
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                fss = null;
            }
        }
    }
}
