/*
 * Fetches dividend history by running one of two stored procedures in the application database,
 * chosen by whether an EcrWealth parameter exists. Both take integer arguments read from the first
 * row of a DataView passed in the TempDividendTable parameter. The database name comes from
 * AppDBName when present, otherwise from DBSettings for the database in use. DataLib runs the
 * command and returns a DataSet, whose first table is renamed before return.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Created by DividendHistoryMaster for each call whose method name is GetDividendHistory.
    /// </summary>
    class DividentHistory
    {
        CommonLib commonLibSQLDAL;//Common Library										
        DataLib dataLibrary = null;
        internal DividentHistory(DataLib dataLib)
        { 
            dataLibrary = dataLib;
        }
		
		 /// <summary>
        /// GetDividendHistory method fetches the details of dividend history, gross dividend and Total NAV/Unit 
        /// </summary>
        /// <param name="processParameters">Process parameters of the report/grid to populate the result</param>
        /// <returns>Returns a Dataset of type Datatablecollection</returns>							 
        internal DataSet GetDividendHistory(ProcessParameters processParameters)
        {
            DataSet result = new DataSet("REDividendHistoryDataSet");  //Resultant dataset
            string mysqlcommand = null;
            IDbConnection connection = null;
            DataView  dvData = null;
            ProcessParameter appDB = null;
            string applicationDBName = "";

            try
            {
                appDB = processParameters.Item("AppDBName");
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

                // The TempDividendTable parameter must hold a DataView; any other type makes this
                // cast throw InvalidCastException.
                dvData = (DataView)processParameters.Item("TempDividendTable").Value;

                // Only the presence of EcrWealth is tested, not its value, so a parameter set to
                // false still selects the eCRWealth procedure.
                if (processParameters.Item("EcrWealth") != null)
                {
                    
                    // Reads columns 1 to 4 of the underlying table's first row, ignoring the
                    // view's sort and filter; values 5, 7, 0 and 1 give spGetDiviHis_eCRWealth
                    // 5,7,0,1. Convert.ToInt32 throws on DBNull.
                    mysqlcommand = "EXECUTE " +  applicationDBName + "." +
                    Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spGetDiviHis_eCRWealth "
                     + System.Convert.ToInt32(dvData.Table.Rows[0][1]).ToString() + ","
                     + System.Convert.ToInt32(dvData.Table.Rows[0][2]).ToString() + ","
                     + System.Convert.ToInt32(dvData.Table.Rows[0][3]).ToString() + ","
                     + System.Convert.ToInt32(dvData.Table.Rows[0][4]).ToString() + "";
					 
                    result = dataLibrary.ExecuteDataset(connection, CommandType.Text, mysqlcommand);
                }
                else
                {
                    // dvData[0] is the first row as the view sorts and filters it, unlike the
                    // other branch; a value of 42 in column 1 gives spGetDiviHis 42.
                    mysqlcommand = "EXECUTE " +  applicationDBName + "." +
                    Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spGetDiviHis "
                     + System.Convert.ToInt32(dvData[0].Row[1]).ToString() + "";
					 
                    result = dataLibrary.ExecuteDataset(connection, CommandType.Text, mysqlcommand);
                }
               

                // Only the first returned table is renamed; a null result or one with no tables is
                // returned as it is.
                if (result != null && result.Tables.Count > 0)
                    result.Tables[0].TableName = "REDividendHistoryTable";

                return result;
            }
            catch (SqlException)
            {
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

            
        }
        
    }
}
