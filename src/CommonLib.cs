using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Common library of the MF data-access classes, kept for the application database and the
    /// data library that each call is made with.
    /// </summary>
    internal class CommonLib
    {
        private string applicationDBName = null;
        private DataLib dataLibrary = null;

        internal CommonLib(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        internal CommonLib(string appDBName, DataLib dataLib)
        {
            applicationDBName = appDBName;
            dataLibrary = dataLib;
        }
    }
}
