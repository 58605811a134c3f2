/*
 * Fetches an AMC snapshot with NAV details by running a stored procedure in the application
 * database and returning its rows in a named DataSet. Three process parameters are turned into
 * flag strings and a condition string, and these become the procedure's three quoted arguments.
 * The database name comes from the AppDBName parameter when it is present; otherwise it comes from
 * DBSettings for the database DataLib reports as in use. The query runs on a connection from the
 * same DataLib that was passed to the constructor.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Created by AMCSnapShotMaster for each call whose method name is GetAMCSnapAndNav.
    /// </summary>
    class AMCSnapShot    
    {
        CommonLib commonLibSQLDAL;//Common Library										
        DataLib dataLibrary = null;
        internal AMCSnapShot(DataLib dataLib)
        { 
            dataLibrary = dataLib;
        }

        /// <summary>
        /// GetAMCSnap method fetches the details of Net Asset Value and other details of the selected AMCs
        /// </summary>
        /// <param name="processParameters">Process parameters of the report to populate the result</param>
        /// <returns>Returns a Dataset of type Datatablecollection</returns>			
        internal DataSet GetAMCSnapAndNav(ProcessParameters processParameters)
        {
            DataSet result = null;  //Resultant dataset
            DataTable transTable = null; //copy of data populated
            string mysqlcommand = null;
            IDbConnection connection = null;
            DataTable dtData = null;

            ProcessParameter appDB = null;
            string applicationDBName = "";

            try
            { 
                appDB = processParameters.Item("AppDBName");
                // With no AppDBName parameter, the name is derived from dataLibrary.DBInUse, so
                // the same DataLib must describe the target database.
                if (appDB == null)
                {
                    commonLibSQLDAL = new CommonLib(dataLibrary);
                    connection = dataLibrary.GetConnection();
                    applicationDBName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    applicationDBName = System.Convert.ToString(appDB.Value);
                    commonLibSQLDAL = new CommonLib(applicationDBName, dataLibrary);
                    connection = dataLibrary.GetConnection();
                }


                string IsAMCSnap = "";
                string IsBSETypeNav="";

                // Sends "Amc" only when IsAMCSnap holds a value that converts to true; a null or
                // false value sends an empty string.
                if (processParameters.Item("IsAMCSnap").Value != null && System.Convert.ToBoolean(processParameters.Item("IsAMCSnap").Value))
                {
                    IsAMCSnap = "Amc"; 
                }
                else
                    IsAMCSnap = "";

                // IsBSEType is checked before IsFundglance, so when both are true the procedure
                // receives "EcrBSE".
                if (processParameters.Item("IsBSEType").Value != null && System.Convert.ToBoolean(processParameters.Item("IsBSEType").Value))
                {
                    IsBSETypeNav = "EcrBSE";
                }
                else if (processParameters.Item("IsFundglance").Value != null && System.Convert.ToBoolean(processParameters.Item("IsFundglance").Value))
                {
                    IsBSETypeNav = "FundglaEcrBSE";
                }
                else
                    IsBSETypeNav = "";


                string Condition = processParameters.Item("Condition").Value.ToString();

                // Example: IsAMCSnap true, IsBSEType false, IsFundglance true and Condition a'b
                // give EXECUTE db.owner.spREAMCWiseSnapShot 'Amc','FundglaEcrBSE','a''b'; the
                // doubled quote keeps the condition inside its string literal.
                mysqlcommand = "EXECUTE " + applicationDBName + "." +
                Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spREAMCWiseSnapShot '" + IsAMCSnap + "'," +
                    "'" + IsBSETypeNav + "','" + Condition.Replace("'", "''") + "'";

                dtData = dataLibrary.GetDataTable(connection, mysqlcommand, "REFundSnapShotTable");

                if (transTable == null)
                {
                    // Copy builds a new table that belongs to no DataSet, because a DataTable can
                    // belong to only one DataSet at a time.
                    transTable = dtData.Copy();
                }

                result = new DataSet("REFundSnapShotDataSet");
                result.Tables.Add(transTable);
            }
            catch (SqlException)
            {
                // The catch blocks rethrow with throw;, so callers receive the original exception
                // and stack trace.
                throw;
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }

            return result;
        }
    }
}
