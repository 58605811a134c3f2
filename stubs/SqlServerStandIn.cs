// Stand-in for SQL Server: a small ADO.NET provider on which DataLib runs here, as it runs on
// SqlClient in production. It holds stored procedures that its user registers and runs them for
// the one form of command that the data-access classes send.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace Stubs
{
    /// <summary>
    /// One server: its stored procedures keyed by database.owner.procedure (unquoted), each
    /// taking the call's argument values and returning its result sets as the DataSet's tables.
    /// </summary>
    public sealed class SqlServerStandIn : DbProviderFactory
    {
        public Dictionary<string, Func<object[], DataSet>> Procedures = null;

        public SqlServerStandIn()
        {
            Procedures = new Dictionary<string, Func<object[], DataSet>>(StringComparer.OrdinalIgnoreCase);
        }

        public override DbConnection CreateConnection()
        {
            return new StandInConnection(this);
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new StandInDataAdapter();
        }

        /// <summary>
        /// Runs the procedure that the command names with the command's arguments.
        /// </summary>
        private DataSet Execute(CommandType commandType, string commandText, SqlParameterCollection parameters)
        {
            List<object> arguments = new List<object>();
            int position = 0;
            if (commandType == CommandType.Text)
            {
                // Only text made of EXECUTE, one space and a three-part name is run. SQL Server
                // also takes EXEC, one- to four-part names and any other T-SQL, which here throw
                // the syntax error.
                if (!commandText.StartsWith("EXECUTE ", StringComparison.OrdinalIgnoreCase))
                {
                    throw Syntax(commandText);
                }
                position = 8;
            }
            string name = ReadPart(commandText, ref position);
            for (int part = 1; part < 3; part++)
            {
                if (position >= commandText.Length || commandText[position] != '.')
                {
                    throw Syntax(commandText);
                }
                position++;
                name += "." + ReadPart(commandText, ref position);
            }
            if (commandType == CommandType.StoredProcedure)
            {
                // Parameters are passed by their position in the collection and their names are
                // ignored, whereas SQL Server binds named parameters by name.
                foreach (SqlParameter parameter in parameters)
                {
                    arguments.Add(parameter.Value);
                }
            }
            else
            {
                SkipSpaces(commandText, ref position);
                while (position < commandText.Length)
                {
                    if (arguments.Count > 0)
                    {
                        if (commandText[position] != ',')
                        {
                            throw Syntax(commandText);
                        }
                        position++;
                        SkipSpaces(commandText, ref position);
                    }
                    arguments.Add(ReadValue(commandText, ref position));
                    SkipSpaces(commandText, ref position);
                }
            }
            if (position != commandText.Length)
            {
                throw Syntax(commandText);
            }
            Func<object[], DataSet> procedure = null;
            if (!Procedures.TryGetValue(name, out procedure))
            {
                // SqlClient reports a missing procedure, like a syntax error, as a SqlException,
                // but this stub throws InvalidOperationException for both.
                throw new InvalidOperationException("Could not find stored procedure '" + name + "'.");
            }
            return procedure(arguments.ToArray());
        }

        /// <summary>
        /// Reads one part of a dotted name, plain or in brackets with "]]" for "]".
        /// </summary>
        private static string ReadPart(string text, ref int position)
        {
            if (position < text.Length && text[position] == '[')
            {
                position++;
                return ReadDelimited(text, ref position, ']');
            }
            int start = position;
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
            {
                position++;
            }
            if (position == start)
            {
                throw Syntax(text);
            }
            return text.Substring(start, position - start);
        }

        /// <summary>
        /// Reads one argument: an integer, or a quoted string with "''" for a quote.
        /// </summary>
        private static object ReadValue(string text, ref int position)
        {
            // Arguments can only be integers or single-quoted strings. NULL, decimals and N'...'
            // literals, which T-SQL accepts, throw the syntax error here.
            if (position < text.Length && text[position] == '\'')
            {
                position++;
                return ReadDelimited(text, ref position, '\'');
            }
            int start = position;
            if (position < text.Length && text[position] == '-')
            {
                position++;
            }
            while (position < text.Length && char.IsDigit(text[position]))
            {
                position++;
            }
            int number = 0;
            if (!int.TryParse(text.Substring(start, position - start), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
            {
                throw Syntax(text);
            }
            return number;
        }

        /// <summary>
        /// Reads up to the closing character, which stands doubled for itself, and past it.
        /// </summary>
        private static string ReadDelimited(string text, ref int position, char close)
        {
            StringBuilder value = new StringBuilder();
            while (true)
            {
                if (position >= text.Length)
                {
                    throw Syntax(text);
                }
                if (text[position] == close)
                {
                    position++;
                    if (position >= text.Length || text[position] != close)
                    {
                        return value.ToString();
                    }
                }
                value.Append(text[position]);
                position++;
            }
        }

        private static void SkipSpaces(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        private static Exception Syntax(string text)
        {
            return new InvalidOperationException("Incorrect syntax in '" + text + "'.");
        }

        /// <summary>
        /// A connection whose Database is the one that its connection string names; Open and
        /// Close change only its State.
        /// </summary>
        private sealed class StandInConnection : DbConnection
        {
            private SqlServerStandIn server = null;
            private string connectionString = null;
            private ConnectionState state = ConnectionState.Closed;

            internal StandInConnection(SqlServerStandIn server)
            {
                this.server = server;
            }

            public override string ConnectionString
            {
                get
                {
                    return connectionString;
                }
                set
                {
                    connectionString = value;
                }
            }

            public override string Database
            {
                get
                {
                    return new SqlConnectionStringBuilder(connectionString).InitialCatalog;
                }
            }

            public override ConnectionState State
            {
                get
                {
                    return state;
                }
            }

            public override void Open()
            {
                state = ConnectionState.Open;
            }

            public override void Close()
            {
                state = ConnectionState.Closed;
            }

            protected override DbCommand CreateDbCommand()
            {
                return new StandInCommand(server, this);
            }

            public override string DataSource
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public override string ServerVersion
            {
                get
                {
                    throw new NotSupportedException();
                }
            }

            public override void ChangeDatabase(string databaseName)
            {
                throw new NotSupportedException();
            }

            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A command that keeps its text, type and parameters in a SqlCommand and reads the
        /// procedure's tables as its result sets.
        /// </summary>
        private sealed class StandInCommand : DbCommand
        {
            private SqlServerStandIn server = null;
            private DbConnection connection = null;
            private SqlCommand sqlCommand = null;

            internal StandInCommand(SqlServerStandIn server, DbConnection connection)
            {
                this.server = server;
                this.connection = connection;
                sqlCommand = new SqlCommand();
            }

            public override string CommandText
            {
                get
                {
                    return sqlCommand.CommandText;
                }
                set
                {
                    sqlCommand.CommandText = value;
                }
            }

            public override CommandType CommandType
            {
                get
                {
                    return sqlCommand.CommandType;
                }
                set
                {
                    sqlCommand.CommandType = value;
                }
            }

            protected override DbConnection DbConnection
            {
                get
                {
                    return connection;
                }
                set
                {
                    connection = value;
                }
            }

            protected override DbParameterCollection DbParameterCollection
            {
                get
                {
                    return sqlCommand.Parameters;
                }
            }

            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
            {
                return server.Execute(CommandType, CommandText, sqlCommand.Parameters).CreateDataReader();
            }

            /// <summary>
            /// SqlCommand reads as 30 seconds by default, but here any use of the timeout throws.
            /// </summary>
            public override int CommandTimeout
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public override UpdateRowSource UpdatedRowSource
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            protected override DbTransaction DbTransaction
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public override bool DesignTimeVisible
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public override void Cancel()
            {
                throw new NotSupportedException();
            }

            protected override DbParameter CreateDbParameter()
            {
                throw new NotSupportedException();
            }

            public override int ExecuteNonQuery()
            {
                throw new NotSupportedException();
            }

            public override object ExecuteScalar()
            {
                throw new NotSupportedException();
            }

            public override void Prepare()
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The provider's data adapter: all its work is the base class's.
        /// </summary>
        private sealed class StandInDataAdapter : DbDataAdapter
        {
        }
    }
}
