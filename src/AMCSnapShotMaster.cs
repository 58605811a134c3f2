using System;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Data;
using Bralerio.AppServices.Exception;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Report entry for the AMC snapshot. Only ProcessReportDataEx does any work.
    /// </summary>
    public class AMCSnapShotMaster : IProcessReportDataEx, IProcessReportData
    {
        DataLib dataLibrary = null;

        public AMCSnapShotMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// Always returns null. Callers must use ProcessReportDataEx.
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            return null;
        }

        /// <summary>
        /// ProcessReportDataEx method checks for the method name and call the appropriate method to populate the result based on the process parameters
        /// </summary>
        /// <param name="processParameters">Process parameters for the report</param>
        /// <param name="methodName">Name of the method to be called</param>
        /// <returns>Returns a Dataset of type Datatable collection</returns>              
        public DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName)
        {
            AMCSnapShot amcSnapShot = null;
            try
            {
                amcSnapShot = new AMCSnapShot(dataLibrary);
                // Only the exact, case-sensitive name "GetAMCSnapAndNav" is handled. Any other
                // value, including null, throws. A fresh AMCSnapShot is built for each call.
                switch (methodName)
                {
                    case "GetAMCSnapAndNav":
                        return amcSnapShot.GetAMCSnapAndNav(processParameters);                   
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
                amcSnapShot = null;
            }
        }
    }
}
