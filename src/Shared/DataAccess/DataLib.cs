using System.Data;
using System.Data.Common;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// Runs commands over ADO.NET on the one database that its connection string names. Each
    /// fill goes through the provider's DbDataAdapter, which opens a closed connection and
    /// closes it again.
    /// </summary>
    public class DataLib
    {
        private DbProviderFactory providerFactory = null;
        private string connectionString = null;

        public DataLib(DbProviderFactory factory, string connectionString)
        {
            providerFactory = factory;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// The database that the connection string names.
        /// </summary>
        public string DBInUse
        {
            get
            {
                using (IDbConnection connection = GetConnection())
                {
                    return connection.Database;
                }
            }
        }

        /// <summary>
        /// Returns a new connection of the provider with the connection string, not opened.
        /// </summary>
        public IDbConnection GetConnection()
        {
            DbConnection connection = providerFactory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        /// <summary>
        /// Returns the first result set of the command text in a DataTable of the name given.
        /// </summary>
        public DataTable GetDataTable(IDbConnection connection, string commandText, string tableName)
        {
            DataTable table = new DataTable(tableName);
            using (DbDataAdapter adapter = CreateAdapter(connection, CommandType.Text, commandText))
            {
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// Returns every result set of the command in one DataSet.
        /// </summary>
        public DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText)
        {
            DataSet result = new DataSet();
            using (DbDataAdapter adapter = CreateAdapter(connection, commandType, commandText))
            {
                adapter.Fill(result);
            }
            return result;
        }

        /// <summary>
        /// Returns every result set of the command, run on a connection of its own with the
        /// parameters given; a null array adds none.
        /// </summary>
        public DataSet ExecuteDataset(CommandType commandType, string commandText, params IDbDataParameter[] commandParameters)
        {
            DataSet result = new DataSet();
            using (IDbConnection connection = GetConnection())
            using (DbDataAdapter adapter = CreateAdapter(connection, commandType, commandText))
            {
                if (commandParameters != null)
                {
                    foreach (IDbDataParameter parameter in commandParameters)
                    {
                        adapter.SelectCommand.Parameters.Add(parameter);
                    }
                }
                adapter.Fill(result);
            }
            return result;
        }

        /// <summary>
        /// Builds the provider's adapter around a new command on the connection.
        /// </summary>
        private DbDataAdapter CreateAdapter(IDbConnection connection, CommandType commandType, string commandText)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            DbDataAdapter adapter = providerFactory.CreateDataAdapter();
            adapter.SelectCommand = (DbCommand)command;
            return adapter;
        }
    }
}
