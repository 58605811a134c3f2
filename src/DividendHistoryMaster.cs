using System;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Data;
using Bralerio.AppServices.Exception;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Report entry for dividend history. Only ProcessReportDataEx does any work.
    /// </summary>
    public class DividendHistoryMaster : IProcessReportDataEx, IProcessReportData
    {
        DataLib dataLibrary = null;

        public DividendHistoryMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// Always returns null. Callers must use ProcessReportDataEx.
        /// </summary>
        public System.Data.DataSet ProcessReportData(ProcessParameters processParameters)
        {
            return null; 
        }

        /// <summary>
        /// ProcessReportDataEx method checks for the method name and call the appropriate method to populate the result based on the process parameters
        /// </summary>
        /// <param name="processParameters">Process parameters for the report</param>
        /// <param name="methodName">Name of the method to be called</param>
        /// <returns>Returns a Dataset of type Datatable collection</returns>             
        public System.Data.DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName)
        {
            DividentHistory dividendHistory = null;
            try
            {
                dividendHistory = new DividentHistory(dataLibrary);
                // Only the exact, case-sensitive name "GetDividendHistory" is handled. Any other
                // value, including null, throws. A fresh DividentHistory is built for each call.
                switch (methodName)
                {
                    case "GetDividendHistory":
                        return dividendHistory.GetDividendHistory(processParameters);
                 
                    default:
                        throw new Bralerio.AppServices.Exception.Exception("Parameter missing or invalid, error occured in Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MFREClient.ShortTermGainLoss.ProcessReportDataEx() ");
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                dividendHistory = null;
            }
        }
    }
}
