namespace Bralerio.Shared.VMGold
{
    /// <summary>
    /// Names of the database objects that the SQL text is qualified with.
    /// </summary>
    public static class DBSettings
    {
        /// <summary>
        /// The owner of the stored procedures.
        /// </summary>
        public const string DBObjectOwner = "dbo";

        /// <summary>
        /// Returns the default application database of the database in use: that same database.
        /// </summary>
        public static string AppDBName(string dbInUse)
        {
            return dbInUse;
        }
    }
}
