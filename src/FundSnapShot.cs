/*
 * Reads mutual-fund report data from SQL Server stored procedures and returns each result as a
 * DataSet. Every method starts the same way. It takes the database name from the AppDBName
 * parameter, or from DBSettings when that parameter is absent, rebuilds commonLibSQLDAL and gets a
 * connection from the shared DataLib. The snapshot, benchmark, sector/company, dividend, SIP and
 * allocation methods build EXECUTE text around integer fund ids. The WMPRO, scheme basket and new
 * fund offer methods call procedures by name with typed parameters. Calls share no state beyond
 * the DataLib given to the constructor and the commonLibSQLDAL field that each method overwrites.
 */
using System;
using System.Data;
using System.Globalization;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Every method reads its inputs from a ProcessParameters bag by key. The code treats a null
    /// from Item as an absent key, so reading .Value on an absent key throws NullReferenceException
    /// unless a null check or a try guards it.
    /// </summary>
    internal class FundSnapShot
    {
        /// <summary>
        /// Replaced at the start of each method by a CommonLib built for that call's database name.
        /// </summary>
        private CommonLib commonLibSQLDAL;

        private DataLib dataLibrary = null;

        /// <summary>
        /// The DataLib stored here carries out every connection and query in this class.
        /// </summary>
        internal FundSnapShot(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Produces a bracket-quoted SQL Server identifier for the database name and accepts input
        /// that is already quoted. Examples: "App]DB" becomes "[App]]DB]", and "[App]]DB]" also
        /// comes back as "[App]]DB]". A null name throws NullReferenceException at the Length
        /// check.
        /// </summary>
        private static string QuoteDatabaseName(string name)
        {
            // The Length > 1 test keeps a lone "[" from being read as a wrapped name, so "[" comes
            // out as "[[]". An input of "[]" unwraps to an empty name and comes back as "[]".
            if (name.Length > 1 && name.StartsWith("[") && name.EndsWith("]"))
            {
                // Unwrapping and un-doubling first makes repeated quoting stable. Without this
                // step "[App]" would become "[[App]]]" instead of staying "[App]".
                name = name.Substring(1, name.Length - 2).Replace("]]", "]");
            }
            // Every "]" inside the name is doubled, so the only single "]" left is the closing
            // bracket that ends the identifier.
            return "[" + name.Replace("]", "]]") + "]";
        }


        /// <summary>
        /// Runs a snapshot query, a NAV query or both for each fund in the TempFundTable view, then
        /// merges the results into combined tables. FundSnapShotType 1 gives snapshots only and 2
        /// gives NAV rows only; any other value, or no parameter, gives both. Example: three funds
        /// with type 1 make three spREFundSnapShot calls. They return one table holding all of the
        /// first fund's rows plus the first row of each other fund.
        /// </summary>
        internal DataSet GetFundSnapAndNav(ProcessParameters processParameters)
        {
            DataSet dsFundSnap = null;
            DataTable dtFundSnapCombined = null;
            DataTable dtFundSnapAndNavCombined = null;
            DataView dvFundIDs = null;
            string strSQLQuery = null;
            IDbConnection conn = null;
            int iRows = 0;
            DataTable dtFundSnap = null;
            DataTable dtFundSnapNav = null;
            DataRow drFundSnapCombined = null;
            DataRow drFundSnapAndNavCombined = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                // With no AppDBName, the DBSettings name for the DataLib's database goes into the
                // SQL text as returned, without the bracket quoting applied to a supplied name.
                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                    // Quoting happens after CommonLib is built, so CommonLib gets the raw name and
                    // only the EXECUTE text gets the bracketed form.
                    vstrAppDBName = QuoteDatabaseName(vstrAppDBName);
                }
                // The cast requires TempFundTable to hold a DataView, and column 1 of each row
                // carries the fund id. A value of another type throws InvalidCastException, and a
                // missing key throws NullReferenceException.
                dvFundIDs = (DataView)processParameters.Item("TempFundTable").Value;
                iRows = dvFundIDs.Count;
                // An empty view skips the loop, and empty tables then stand in for the combined
                // ones.
                for (int index = 0; index <= iRows - 1; index++)
                {
                    // FundSnapShotType is read and converted again on every pass. A value that
                    // Convert.ToInt32 can't parse throws FormatException, which the outer catch
                    // rethrows.
                    if (processParameters.Item("FundSnapShotType") != null && Convert.ToInt32(processParameters.Item("FundSnapShotType").Value) == 1)
                    {
                        // Convert.ToInt32 turns the fund id cell into an int before it is joined
                        // into the EXECUTE text, so only digits and an optional sign reach the
                        // call. A DBNull cell throws InvalidCastException.
                        strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShot " + Convert.ToInt32(dvFundIDs[index].Row[1]).ToString();
                        // Only Tables[0] of this result feeds the combined table. dsFundSnap keeps
                        // its last value after the loop, where a second table is checked for.
                        dsFundSnap = this.dataLibrary.ExecuteDataset(CommandType.Text, strSQLQuery);
                        dtFundSnap = dsFundSnap.Tables[0];

                        // The first fund seeds the combined table. Copy takes its columns and all
                        // of its rows and detaches the result from dsFundSnap, because a DataTable
                        // can belong to only one DataSet and this one is added to the returned
                        // DataSet later.
                        if (dtFundSnapCombined == null)
                        {
                            dtFundSnapCombined = dtFundSnap.Copy();
                        }
                        else
                        {
                            // Each later fund adds only its first row, copied column by column by
                            // name, and a fund with no snapshot rows adds nothing. A column in a
                            // later result that the first result lacked makes the row indexer
                            // throw ArgumentException.
                            if (dtFundSnap.Rows.Count > 0)
                            {
                                drFundSnapCombined = dtFundSnapCombined.NewRow();
                                foreach (DataColumn dc in dtFundSnap.Columns)
                                {
                                    drFundSnapCombined[dc.ColumnName] = dtFundSnap.Rows[0][dc.ColumnName];
                                }
                                dtFundSnapCombined.Rows.Add(drFundSnapCombined);
                            }
                        }
                    }
                    else if (processParameters.Item("FundSnapShotType") != null && Convert.ToInt32(processParameters.Item("FundSnapShotType").Value) == 2)
                    {
                        strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotNavGet " + Convert.ToInt32(dvFundIDs[index].Row[1]).ToString();
                        // The NAV call passes the connection obtained above, and GetDataTable
                        // receives the table name "REFundSnapNavTable".
                        dtFundSnapNav = this.dataLibrary.GetDataTable(conn, strSQLQuery, "REFundSnapNavTable");
                        // The first NAV result is copied whole, which seeds both the columns and
                        // the rows of the combined NAV table.
                        if (dtFundSnapAndNavCombined == null)
                        {
                            dtFundSnapAndNavCombined = dtFundSnapNav.Copy();
                        }
                        else
                        {
                            // Unlike the snapshot merge, every NAV row of each later fund is
                            // appended. The combined table therefore holds all funds' NAV rows in
                            // view order, and columns are again matched by name.
                            if (dtFundSnapNav.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtFundSnapNav.Rows)
                                {
                                    drFundSnapAndNavCombined = dtFundSnapAndNavCombined.NewRow();
                                    foreach (DataColumn dc in dtFundSnapNav.Columns)
                                    {
                                        drFundSnapAndNavCombined[dc.ColumnName] = dr[dc.ColumnName];
                                    }
                                    dtFundSnapAndNavCombined.Rows.Add(drFundSnapAndNavCombined);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other type, or no type at all: the fund gets both a snapshot and a
                        // NAV query, and each merges into its own combined table by the rules used
                        // for types 1 and 2.
                        strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShot " + Convert.ToInt32(dvFundIDs[index].Row[1]).ToString();
                        dsFundSnap = this.dataLibrary.ExecuteDataset(CommandType.Text, strSQLQuery);
                        dtFundSnap = dsFundSnap.Tables[0];

                        // The try covers reading IsMobi, converting both dates and running the
                        // dated NAV call. Any failure there falls back to the undated call in the
                        // catch, including an absent IsMobi or date parameter, a value that won't
                        // convert, or an error from the query itself.
                        try
                        {
                            // IsMobi equal to 1 adds the flag 1 and a start/end date range to the
                            // NAV call; any other value uses the one-argument form.
                            if (Convert.ToInt32(processParameters.Item("IsMobi").Value) == 1)
                            {
                                // The dates are sent as text such as "05/Mar/2024", a form SQL
                                // Server reads regardless of its day/month order setting. Month
                                // names are English whatever the current culture.
                                string NavStartDate = Convert.ToDateTime(processParameters.Item("NavStartDate").Value).ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture);
                                string NavEndDate = Convert.ToDateTime(processParameters.Item("NavEndDate").Value).ToString("dd/MMM/yyyy", CultureInfo.InvariantCulture);
                                // For fund 42 the text ends "spREFundSnapShotNavGet
                                // 42,1,'start','end'", with each date sent as a quoted string
                                // literal.
                                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotNavGet " + Convert.ToInt32(dvFundIDs[index].Row[1]).ToString() + ",1,'" + NavStartDate + "','" + NavEndDate + "'";
                                dtFundSnapNav = this.dataLibrary.GetDataTable(conn, strSQLQuery, "REFundSnapNavTable");
                            }
                            else
                            {
                                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotNavGet " + Convert.ToInt32(dvFundIDs[index].Row[1]).ToString();
                                dtFundSnapNav = this.dataLibrary.GetDataTable(conn, strSQLQuery, "REFundSnapNavTable");
                            }
                        }
                        catch
                        {
                            // This fallback reruns the plain NAV call. If it fails too, its
                            // exception leaves the catch and reaches the outer handlers, which
                            // rethrow it.
                            strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotNavGet " + Convert.ToInt32(dvFundIDs[index].Row[1]).ToString();
                            dtFundSnapNav = this.dataLibrary.GetDataTable(conn, strSQLQuery, "REFundSnapNavTable");
                        }
                        // Seeds the combined snapshot table, or adds the first row of later funds,
                        // as in the type 1 branch.
                        if (dtFundSnapCombined == null)
                        {
                            dtFundSnapCombined = dtFundSnap.Copy();
                        }
                        else
                        {
                            if (dtFundSnap.Rows.Count > 0)
                            {
                                drFundSnapCombined = dtFundSnapCombined.NewRow();
                                foreach (DataColumn dc in dtFundSnap.Columns)
                                {
                                    drFundSnapCombined[dc.ColumnName] = dtFundSnap.Rows[0][dc.ColumnName];
                                }
                                dtFundSnapCombined.Rows.Add(drFundSnapCombined);
                            }
                        }
                        // Seeds the combined NAV table, or appends every row of later funds, as in
                        // the type 2 branch.
                        if (dtFundSnapAndNavCombined == null)
                        {
                            dtFundSnapAndNavCombined = dtFundSnapNav.Copy();
                        }
                        else
                        {
                            if (dtFundSnapNav.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtFundSnapNav.Rows)
                                {
                                    drFundSnapAndNavCombined = dtFundSnapAndNavCombined.NewRow();
                                    foreach (DataColumn dc in dtFundSnapNav.Columns)
                                    {
                                        drFundSnapAndNavCombined[dc.ColumnName] = dr[dc.ColumnName];
                                    }
                                    dtFundSnapAndNavCombined.Rows.Add(drFundSnapAndNavCombined);
                                }
                            }
                        }
                    }
                }
                // Tables created here have neither columns nor rows, so callers of an empty
                // request get no schema either.
                if (iRows == 0)
                {
                    dtFundSnapCombined = new DataTable("Table");
                    dtFundSnapAndNavCombined = new DataTable("REFundSnapNavTable");
                }
                // Which combined tables go into the result depends on FundSnapShotType again. The
                // default case adds the snapshot table before the NAV table, so they sit at
                // Tables[0] and Tables[1].
                DataSet ds = new DataSet("REFundSnapShotDataSet");
                if (processParameters.Item("FundSnapShotType") != null && Convert.ToInt32(processParameters.Item("FundSnapShotType").Value) == 1)
                {
                    ds.Tables.Add(dtFundSnapCombined);
                }
                else if (processParameters.Item("FundSnapShotType") != null && Convert.ToInt32(processParameters.Item("FundSnapShotType").Value) == 2)
                {
                    ds.Tables.Add(dtFundSnapAndNavCombined);
                }
                else
                {
                    ds.Tables.Add(dtFundSnapCombined);
                    ds.Tables.Add(dtFundSnapAndNavCombined);
                }
                // dsFundSnap holds only the last snapshot result, so any second table
                // attached here comes from the final fund alone. Type 2 never sets it.
                if (dsFundSnap != null )
                {
                    // The second table is copied because it still belongs to dsFundSnap; adding it
                    // directly would throw ArgumentException.
                    if (dsFundSnap.Tables.Count > 1)
                    {
                        ds.Tables.Add(dsFundSnap.Tables[1].Copy());
                    }
                }
                return ds;
            }
            catch (SqlException)
            {
                // Each catch rethrows with a bare throw, which keeps the stack trace. SQL, OLE DB
                // and all other failures reach the caller as they were raised, and the same
                // pattern closes every method below.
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


        /// <summary>
        /// Takes no fund id. One spREFundSnapShotBenchmarkReturns call fills a single table, which
        /// is returned alone in a DataSet named like the snapshot result.
        /// </summary>
        internal DataSet GetBenchmarkReturns(ProcessParameters processParameters)
        {
            DataSet ds = null;
            DataTable dt = null;
            string strSQLQuery = null;
            IDbConnection conn = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = QuoteDatabaseName(vstrAppDBName);
                }
                // The name here is quoted only when it came from AppDBName, as in
                // GetFundSnapAndNav.
                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotBenchmarkReturns";
                dt = this.dataLibrary.GetDataTable(conn, strSQLQuery, "REBenchmarkReturnsTable");
                ds = new DataSet("REFundSnapShotDataSet");
                ds.Tables.Add(dt);
                return ds;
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


        /// <summary>
        /// Returns the company-wise and sector-wise breakdowns for one fund. FundSnapShotType 4
        /// gives only the two company-wise tables and 5 only the two sector-wise tables. No type
        /// gives all four, company tables first. Any other type returns the empty DataSet made at
        /// the top of the try.
        /// </summary>
        internal DataSet GetFundSectAndComp(ProcessParameters processParameters)
        {
            DataSet dsCompanyWise = null;
            DataSet ds = null;
            string strSQLQuery = null;
            IDbConnection conn = null;

            // FundID is read before the try, so a missing key throws NullReferenceException here,
            // and a non-numeric value throws FormatException.
            int iFundID = Convert.ToInt32(processParameters.Item("FundID").Value);
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                // This empty DataSet is returned as is for a type other than 4 or 5, and for type
                // 5 the sector tables are copied into it.
                dsCompanyWise = new DataSet();



                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = QuoteDatabaseName(vstrAppDBName);
                }
                if (processParameters.Item("FundSnapShotType") != null)
                {
                    if (Convert.ToInt32(processParameters.Item("FundSnapShotType").Value) == 4)
                    {
                        // A missing IsMobi, or one that won't convert, lands in the catch and
                        // picks the call without the flag, the same text the else branch builds.
                        try
                        {
                            if (Convert.ToInt32(processParameters.Item("IsMobi").Value) == 1)
                            {
                                // For fund 42, IsMobi 1 gives text ending
                                // "spREFundSnapShotCompanyWise 42,1".
                                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotCompanyWise " + iFundID.ToString() + ",1";
                            }
                            else
                            {
                                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotCompanyWise " + iFundID.ToString();
                            }
                        }
                        catch
                        {
                            strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotCompanyWise " + iFundID.ToString();
                        }
                        // The procedure has to return at least two result sets; with fewer,
                        // Tables[1] throws IndexOutOfRangeException and the whole call fails.
                        dsCompanyWise = this.dataLibrary.ExecuteDataset(conn, CommandType.Text, strSQLQuery);
                        dsCompanyWise.Tables[0].TableName = "REFundCompanyWiseTable";
                        dsCompanyWise.Tables[1].TableName = "AllFundCompanyWiseTable";
                    }
                    else if (Convert.ToInt32(processParameters.Item("FundSnapShotType").Value) == 5)
                    {
                        strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotSectorWise " + iFundID.ToString();
                        ds = this.dataLibrary.ExecuteDataset(conn, CommandType.Text, strSQLQuery);
                        ds.Tables[0].TableName = "REFundSnapSectorTable";
                        ds.Tables[1].TableName = "AllSectWiseTable";
                        // Copies are needed because the original tables belong to ds, which the
                        // finally block disposes; a table can't be added to a second DataSet in
                        // any case.
                        dsCompanyWise.Tables.Add(ds.Tables[0].Copy());
                        dsCompanyWise.Tables.Add(ds.Tables[1].Copy());
                    }
                }
                else
                {
                    try
                    {
                        if (Convert.ToInt32(processParameters.Item("IsMobi").Value) == 1)
                        {
                            strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotCompanyWise " + iFundID.ToString() + ",1";
                        }
                        else
                        {
                            strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotCompanyWise " + iFundID.ToString();
                        }
                    }
                    catch
                    {
                        strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotCompanyWise " + iFundID.ToString();
                    }
                    // With no type, both procedures run on the same connection. The company-wise
                    // DataSet becomes the result and the sector tables are appended to it.
                    dsCompanyWise = this.dataLibrary.ExecuteDataset(conn, CommandType.Text, strSQLQuery);
                    strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotSectorWise " + iFundID.ToString();
                    ds = this.dataLibrary.ExecuteDataset(conn, CommandType.Text, strSQLQuery);
                    // Renaming before the copy gives the four tables distinct names, which a
                    // DataSet requires before the sector tables can join the company tables.
                    dsCompanyWise.Tables[0].TableName = "REFundCompanyWiseTable";
                    dsCompanyWise.Tables[1].TableName = "AllFundCompanyWiseTable";
                    ds.Tables[0].TableName = "REFundSnapSectorTable";
                    ds.Tables[1].TableName = "AllSectWiseTable";
                    dsCompanyWise.Tables.Add(ds.Tables[0].Copy());
                    dsCompanyWise.Tables.Add(ds.Tables[1].Copy());
                }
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
            finally
            {
                // Only the sector DataSet is disposed. On success its tables were already copied,
                // so the returned DataSet is not affected.
                if (ds != null)
                {
                    ds.Dispose();
                    ds = null;
                }
            }
            // Reached only when nothing was thrown, since every catch rethrows.
            return dsCompanyWise;
        }

        /// <summary>
        /// Uses only the first row of TempFundTable, even when the view holds several funds. An
        /// empty view makes dvFundIDs[0] throw before any query runs.
        /// </summary>
        internal DataSet GetDividendHistory(ProcessParameters processParameters)
        {
            DataSet ds = null;
            DataTable dt = null;
            string strSQLQuery = null;
            IDbConnection conn = null;
            DataView dvFundIDs = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = QuoteDatabaseName(vstrAppDBName);
                }
                dvFundIDs = (DataView)processParameters.Item("TempFundTable").Value;
                // The fund id passes through Convert.ToInt32 before it joins the text, as in the
                // snapshot loop.
                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spREFundSnapShotDividendHistory " + Convert.ToInt32(dvFundIDs[0].Row[1]).ToString();
                dt = this.dataLibrary.GetDataTable(conn, strSQLQuery, "REDividendHistoryTable");
                ds = new DataSet("REFundSnapShotDataSet");
                ds.Tables.Add(dt);
                return ds;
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


        /// <summary>
        /// Follows the single-fund pattern of GetDividendHistory and calls spGetSIPReturn for the
        /// first fund in the view.
        /// </summary>
        internal DataSet GetSIPReturns(ProcessParameters processParameters)
        {
            DataSet ds = null;
            DataTable dt = null;
            string strSQLQuery = null;
            IDbConnection conn = null;
            DataView dvFundIDs = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = QuoteDatabaseName(vstrAppDBName);
                }
                dvFundIDs = (DataView)processParameters.Item("TempFundTable").Value;
                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spGetSIPReturn " + Convert.ToInt32(dvFundIDs[0].Row[1]).ToString();
                dt = this.dataLibrary.GetDataTable(conn, strSQLQuery, "RESIPReturnsTable");
                ds = new DataSet("REFundSnapShotDataSet");
                ds.Tables.Add(dt);
                return ds;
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
        /// <summary>
        /// Follows the single-fund pattern of GetDividendHistory and calls
        /// spGetEquityDebtAssetAllocation for the first fund; an empty view throws on dvFundIDs[0].
        /// </summary>
        internal DataSet GetEquitDebtAllocation(ProcessParameters processParameters)
        {
            DataSet ds = null;
            DataTable dt = null;
            string strSQLQuery = null;
            IDbConnection conn = null;
            DataView dvFundIDs = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = QuoteDatabaseName(vstrAppDBName);
                }
                dvFundIDs = (DataView)processParameters.Item("TempFundTable").Value;
                strSQLQuery = "EXECUTE " + vstrAppDBName + "." + DBSettings.DBObjectOwner + ".spGetEquityDebtAssetAllocation " + Convert.ToInt32(dvFundIDs[0].Row[1]).ToString();
                dt = this.dataLibrary.GetDataTable(conn, strSQLQuery, "REEquityDebtAllocationTable");
                ds = new DataSet("REFundSnapShotDataSet");
                ds.Tables.Add(dt);
                return ds;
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
        /// <summary>
        /// Calls spGetFundRetuVal with fifteen typed parameters taken from the bag and returns the
        /// procedure's DataSet as is. Each parameter falls back to a default when its key is
        /// absent.
        /// </summary>
        internal DataSet GetFundSnapShotDataWMPRO(ProcessParameters processParameters)
        {
            IDbDataParameter[] arParms = null;
            DataSet ds = null;
            IDbConnection conn = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                // FundID, FundRangeFrom and FundRangeTo are nullable and start as null, so an
                // absent key leaves that parameter's Value null. The string filters fall back to
                // an empty string instead.
                int? FundID = null;
                decimal? FundRangeFrom = null;
                decimal? FundRangeTo = null;
                string strFundMana = "";
                string strFundType = "";
                string vsFundRating = "";
                string strFundName = "";
                string vsPeriod = "";
                string strCallFrom = "";
                string vsFundCate = "";
                string vsFundClas = "";
                string vFundSubCateID = "";
                string strAMCID = "";
                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    // Unlike the EXECUTE-text methods, this method does not bracket-quote the
                    // name, and the procedure path below is built from dataLibrary.DBInUse.
                    conn = dataLibrary.GetConnection();
                }

                ds = new DataSet();
                // Slots 0 to 14 are all filled below, each pairing a parameter name and SQL type
                // with a value or its default.
                arParms = new IDbDataParameter[15];
                arParms[0] = new SqlParameter("@FundID", SqlDbType.Int);
                // A non-numeric FundID makes Convert.ToInt32 throw FormatException, which the
                // outer catch rethrows.
                FundID = processParameters.Item("FundID") != null ? Convert.ToInt32(processParameters.Item("FundID").Value) : FundID;
                arParms[0].Value = FundID;
                // No size is set on the VarChar parameters, so each one takes its size from the
                // value assigned to it.
                arParms[1] = new SqlParameter("@FundCate", SqlDbType.VarChar);
                vsFundCate = processParameters.Item("FundCate") != null ? Convert.ToString(processParameters.Item("FundCate").Value) : vsFundCate;
                arParms[1].Value = vsFundCate;
                arParms[2] = new SqlParameter("@FundClasId", SqlDbType.VarChar);
                vsFundClas = processParameters.Item("FundClasId") != null ? Convert.ToString(processParameters.Item("FundClasId").Value) : vsFundClas;
                arParms[2].Value = vsFundClas;
                arParms[3] = new SqlParameter("@FundRating", SqlDbType.VarChar);
                vsFundRating = processParameters.Item("FundRating") != null ? Convert.ToString(processParameters.Item("FundRating").Value) : vsFundRating;
                arParms[3].Value = vsFundRating;
                arParms[4] = new SqlParameter("@FundRangeFrom", SqlDbType.Decimal);
                // Convert.ToDecimal parses string input with the current culture, so the same text
                // can give different values, or fail, under different locales.
                FundRangeFrom = processParameters.Item("FundRangeFrom") != null ? Convert.ToDecimal(processParameters.Item("FundRangeFrom").Value) : FundRangeFrom;
                arParms[4].Value = FundRangeFrom;
                arParms[5] = new SqlParameter("@FundRangeTo", SqlDbType.Decimal);
                FundRangeTo = processParameters.Item("FundRangeTo") != null ? Convert.ToDecimal(processParameters.Item("FundRangeTo").Value) : FundRangeTo;
                arParms[5].Value = FundRangeTo;
                arParms[6] = new SqlParameter("@FundMana", SqlDbType.VarChar);
                strFundMana = processParameters.Item("FundMana") != null ? Convert.ToString(processParameters.Item("FundMana").Value) : strFundMana;
                arParms[6].Value = strFundMana;
                arParms[7] = new SqlParameter("@Period", SqlDbType.VarChar);
                vsPeriod = processParameters.Item("Period") != null ? Convert.ToString(processParameters.Item("Period").Value) : vsPeriod;
                arParms[7].Value = vsPeriod;
                arParms[8] = new SqlParameter("@FundSubCateID", SqlDbType.VarChar);
                vFundSubCateID = processParameters.Item("FundSubCateID") != null ? Convert.ToString(processParameters.Item("FundSubCateID").Value) : vFundSubCateID;
                arParms[8].Value = vFundSubCateID;
                arParms[9] = new SqlParameter("@CallFrom", SqlDbType.VarChar);
                strCallFrom = processParameters.Item("CallFrom") != null ? Convert.ToString(processParameters.Item("CallFrom").Value) : strCallFrom;
                arParms[9].Value = strCallFrom;
                arParms[10] = new SqlParameter("@FundType", SqlDbType.VarChar);
                strFundType = processParameters.Item("FundType") != null ? Convert.ToString(processParameters.Item("FundType").Value) : strFundType;
                arParms[10].Value = strFundType;
                arParms[11] = new SqlParameter("@FundName", SqlDbType.VarChar);
                strFundName = processParameters.Item("FundName") != null ? Convert.ToString(processParameters.Item("FundName").Value) : strFundName;
                arParms[11].Value = strFundName;
                arParms[12] = new SqlParameter("@AMCID", SqlDbType.VarChar);
                strAMCID = processParameters.Item("AMCID") != null ? Convert.ToString(processParameters.Item("AMCID").Value) : strAMCID;
                arParms[12].Value = strAMCID;
                arParms[13] = new SqlParameter("@MaxRowNo", SqlDbType.Int);
                // MaxRowNo and FundOpti have no local variable: an absent key sends 0 and "O"
                // directly.
                arParms[13].Value = processParameters.Item("MaxRowNo") != null ? Convert.ToInt32(processParameters.Item("MaxRowNo").Value) : 0;
                arParms[14] = new SqlParameter("@FundOpti", SqlDbType.VarChar);
                arParms[14].Value = processParameters.Item("FundOpti") != null ? Convert.ToString(processParameters.Item("FundOpti").Value) : "O";
                // The procedure is named as database.owner.name through DBInUse, whatever
                // AppDBName was supplied.
                string strPro = dataLibrary.DBInUse + "." + DBSettings.DBObjectOwner + ".spGetFundRetuVal";
                ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strPro, arParms);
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
            return ds;
        }
        /// <summary>
        /// Calls spGetSchemeBasket with six int and varchar filters, using defaults for absent
        /// ones. The call goes to the VMGSys database, or to the DataLib's current database when
        /// IsWMPRO converts to true.
        /// </summary>
        internal DataSet GetSchemeBasketData(ProcessParameters processParameters)
        {
            IDbDataParameter[] arParms = null;
            DataSet ds = null;
            IDbConnection conn = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {
                // Default values: Type 0, FundSubCateID -1, AMCID 0 and Period "3m". FundCate and
                // ShowDirectFund default inline to -1 and 0.
                int? Type = 0;
                int? FundSubCateID = -1;
                int? AMCID = 0;
                string Period = "3m";
                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                }
                ds = new DataSet();
                arParms = new IDbDataParameter[6];
                arParms[0] = new SqlParameter("@Type", SqlDbType.Int);
                Type = processParameters.Item("Type") != null ? Convert.ToInt32(processParameters.Item("Type").Value) : Type;
                arParms[0].Value = Type;
                arParms[1] = new SqlParameter("@FundSubCateID", SqlDbType.Int);
                // A non-numeric FundSubCateID or AMCID makes Convert.ToInt32 throw
                // FormatException.
                FundSubCateID = processParameters.Item("FundSubCateID") != null ? Convert.ToInt32(processParameters.Item("FundSubCateID").Value) : FundSubCateID;
                arParms[1].Value = FundSubCateID;
                arParms[2] = new SqlParameter("@Period", SqlDbType.VarChar);
                Period = processParameters.Item("Period") != null ? Convert.ToString(processParameters.Item("Period").Value) : Period;
                arParms[2].Value = Period;
                arParms[3] = new SqlParameter("@AMCID", SqlDbType.Int);
                AMCID = processParameters.Item("AMCID") != null ? Convert.ToInt32(processParameters.Item("AMCID").Value) : AMCID;
                arParms[3].Value = AMCID;
                arParms[4] = new SqlParameter("@FundCate", SqlDbType.Int);
                arParms[4].Value = processParameters.Item("FundCate") != null ? Convert.ToInt32(processParameters.Item("FundCate").Value) : -1;
                arParms[5] = new SqlParameter("@ShowDirectFund", SqlDbType.Int);
                arParms[5].Value = processParameters.Item("ShowDirectFund") != null ? Convert.ToInt32(processParameters.Item("ShowDirectFund").Value) : 0;
                // VMGSys is the default database for this procedure, and the path changes only if
                // the IsWMPRO check below passes.
                string strPro = "VMGSys" + "." + DBSettings.DBObjectOwner + ".spGetSchemeBasket";
                // The empty catch keeps the VMGSys path when IsWMPRO is absent or won't convert. A
                // bool true or an int 1 switches to DBInUse, while the string "1" makes
                // Convert.ToBoolean throw FormatException and stays on VMGSys.
                try
                {
                    if (Convert.ToBoolean(processParameters.Item("IsWMPRO").Value))
                    {
                        strPro = dataLibrary.DBInUse + "." + DBSettings.DBObjectOwner + ".spGetSchemeBasket";
                    }
                }
                catch
                {
                }
                // The procedure's DataSet replaces the empty one created above and is returned
                // unchanged.
                ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strPro, arParms);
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
            return ds;
        }

        /// <summary>
        /// Calls spGetNewFundOffer in VMGSys with no parameters. arParms is never filled, so it
        /// reaches ExecuteDataset as null, and the resulting DataSet is returned as is.
        /// </summary>
        internal DataSet GetNewFundOffer(ProcessParameters processParameters)
        {
            IDbDataParameter[] arParms = null;
            DataSet ds = null;
            IDbConnection conn = null;
            ProcessParameter AppDBName = null;
            string vstrAppDBName = "";
            try
            {

                AppDBName = processParameters.Item("AppDBName");
                if (AppDBName == null)
                {
                    this.commonLibSQLDAL = new CommonLib(dataLibrary);
                    conn = dataLibrary.GetConnection();
                    vstrAppDBName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    vstrAppDBName = Convert.ToString(AppDBName.Value);
                    this.commonLibSQLDAL = new CommonLib(vstrAppDBName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                }
                ds = new DataSet();
                // The database chosen above does not enter this path.
                string strPro = "VMGSys" + "." + DBSettings.DBObjectOwner + ".spGetNewFundOffer";
                ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strPro, arParms);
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
            return ds;
        }
    }
}
