/*
 * Extension methods that run raw SQL through the SqlConnection behind a LINQ to SQL DataContext:
 * column lookups through sys.sp_columns, commands with no result, lazily read queries, and reading
 * or writing one binary column of the row with a given id. Each method closes the shared
 * connection before opening it and closes it again when done; GetStream alone reopens it
 * afterwards. String values go into the SQL with quotes doubled. Table and column names are put in
 * brackets with closing brackets doubled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Common
{
    /// <summary>
    /// Static class containing extension methods related to Linq Sql handling
    /// </summary>
    public static class SqlExtension
    {
        /// <summary>
        /// True when sp_columns returns at least one row for this table and column.
        /// </summary>
        public static bool GetSqlColumnPresent(this DataContext dataContext, string table, string column)
        {
            return dataContext.GetSqlColumnData(table, column) != null;
        }
        public static int GetSqlColumnLength(this DataContext dataContext, string table, string column)
        {
            // Casts the value at index 7 of the first sp_columns row to int; when the column is
            // absent the row is null and indexing it throws NullReferenceException.
            return (int)dataContext.GetSqlColumnData(table, column)[7];
        }
        private static object[] GetSqlColumnData(this DataContext dataContext, string table, string column)
        {
            // ToList reads every row, which ends the enumeration and closes the connection;
            // FirstOrDefault then gives the first row, or null when nothing matched.
            return dataContext.ExecuteSqlQuery(GetColumnQuery(table, column)).ToList().FirstOrDefault();
        }
        private static string GetColumnQuery(string table, string column)
        {
            // Example: a table named a'b appears as 'a''b', so the quote cannot end the literal
            // early.
            return String.Format("exec sys.sp_columns @TABLE_NAME = '{0}', @COLUMN_NAME = '{1}'", EscapeLiteral(table), EscapeLiteral(column));
        }
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        private static string EscapeIdentifier(string name)
        {
            // Example: a column named a]b becomes [a]]b] once placed inside the brackets.
            return name == null ? null : name.Replace("]", "]]");
        }
        public static void ExecuteSql(this DataContext dataContext, string sql)
        {
            SqlConnection conn = null;
            try
            {
                conn = dataContext.Connection as SqlConnection;
                // Closing first lets Open succeed whatever state the shared connection was left
                // in, since Close on a closed connection does nothing.
                conn.Close();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch (System.Exception ex)
            {
                conn.Close();
                // The connection is closed before the failure is rethrown, with the original
                // exception kept as InnerException.
                throw new System.Exception("Exception executing Sql command", ex);
            }
        }

        /// <summary>
        /// Iterator method: nothing runs until enumeration starts, and the connection stays open
        /// until every row has been read or the enumeration stops.
        /// </summary>
        public static IEnumerable<object[]> ExecuteSqlQuery(this DataContext dataContext, string sql)
        {
            SqlConnection conn = null;
            SqlDataReader reader;
            try
            {
                conn = dataContext.Connection as SqlConnection;
                conn.Close();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                reader = cmd.ExecuteReader();
            }
            catch (System.Exception ex)
            {
                conn.Close();
                throw new System.Exception("Exception executing Sql command", ex);
            }
            // The reader and connection are closed when the enumeration ends, stops early, as
            // FirstOrDefault does, or fails while reading.
            try
            {
                // C# forbids yield return inside a try that has a catch, so rows are read in this
                // separate try/finally while opening keeps its own try/catch.
                while (reader.Read())
                {
                    // A new array is made for each row, so callers can keep earlier rows while
                    // later ones are read.
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    yield return values;
                }
            }
            finally
            {
                reader.Close();
                conn.Close();
            }
        }

        public static IEnumerable<T> ExecuteSqlQuery<T>(this DataContext dataContext, string sql) where T: class
        {
            SqlConnection conn = null;
            SqlDataReader reader;
            try
            {
                conn = dataContext.Connection as SqlConnection;
                conn.Close();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                reader = cmd.ExecuteReader();
            }
            catch (System.Exception ex)
            {
                conn.Close();
                throw new System.Exception("Exception executing Sql command", ex);
            }
            try
            {
                while (reader.Read())
                {
                    // Only the first column of each row is returned, read as T; any other columns
                    // are ignored.
                    yield return reader.GetFieldValue<T>(0);
                }
            }
            finally
            {
                reader.Close();
                conn.Close();
            }
        }

        public static Task<Stream> GetStream(this DataContext dataContext, string table, string column, int id)
        {
            // Runs on a thread-pool thread and blocks on each async call, so the task completes
            // only after the whole read has finished.
            return Task.Run(() =>
            {
                SqlConnection conn = null;
                SqlDataReader reader = null;
                // The id is an int, so it is formatted straight into the SQL; only the table and
                // column names need escaping.
                string getStreamSql = String.Format("SELECT [id], [{0}] FROM [{1}] WHERE id={2}", EscapeIdentifier(column), EscapeIdentifier(table), id);
                try
                {
                    conn = dataContext.Connection as SqlConnection;
                    conn.Close();
                    conn.OpenAsync().Wait();
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = getStreamSql;
                    reader = cmd.ExecuteReaderAsync().Result;
                    if(reader == null) { return null; }
                    // Returns the second selected column, the binary value, from the first row;
                    // when no row has this id, control falls through to return null.
                    if (reader.ReadAsync().Result == true)
                    {
                        return reader.GetStream(1);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new DataException("Exception executing Sql command", ex);
                }
                finally
                {
                    if (reader != null) { reader.Close(); }
                    if (conn != null) 
                    { 
                        conn.Close();
                        // Reopens the shared connection after closing it, so it is left open when
                        // the task ends.
                        dataContext.Connection.Open();
                    }
                }
                return null;
            });
        }
        public static Task WriteStream(this DataContext dataContext, string table, string column, int id, Stream stream)
        {
            return Task.Run(() =>
            {
                // Rewinds so the whole stream is sent, whatever position earlier reads left it at.
                stream.Seek(0, SeekOrigin.Begin);
                SqlConnection conn = null;
                string writeStreamSql = String.Format("UPDATE [{0}] SET [{1}]=@bindata WHERE id={2}", EscapeIdentifier(table), EscapeIdentifier(column), id);
                try
                {
                    conn = dataContext.Connection as SqlConnection;
                    conn.Close();
                    conn.OpenAsync().Wait();
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = writeStreamSql;
                    // Size -1 marks a max-length binary parameter, and the Stream itself is the
                    // value, so SqlClient reads from it while sending.
                    cmd.Parameters.Add("@bindata", SqlDbType.Binary, -1).Value = stream;
                    cmd.ExecuteNonQueryAsync().Wait();
                }
                catch (System.Exception ex)
                {
                    throw new DataException("Exception executing Sql command", ex);
                }
                finally
                {
                    // Leaves the connection closed, unlike GetStream, which reopens it.
                    conn.Close();
                }
            });

        }
    }
}
