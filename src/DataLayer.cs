/*
 * The program's data access on System.Data.SqlClient. Every call opens its own connection from the
 * DataBaseInfo it is given. A failure is logged through Commander and answered with false or the
 * caller's default; nothing is thrown at the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using NLog;

namespace DepoSevk
{
    public class DataLayer
    {
        Commander commander = new Commander();

        /// <summary>
        /// Success means only that Open worked; the using block closes the connection again before
        /// true is returned, and any exception, such as a bad connection string or an unreachable
        /// server, becomes false after being logged under the name ConnectionTest.
        /// </summary>
        public bool ConnectionTest(DataBaseInfo dbi)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(dbi.ConnectionString()))
                {
                    con.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logla("ConnectionTest", ex);
                return false;
            }
        }

        /// <summary>
        /// The first row, column name to value; empty when there is no row or the query fails.
        /// </summary>
        public Dictionary<string, object> GetStringReader(string sql, DataBaseInfo dbi)
        {
            // The table is new and empty, so when TableFill fails and only logs, Rows.Count stays
            // 0 and the empty dictionary comes back. With several rows only row 0 is read, and a
            // NULL column arrives as DBNull.Value, not null.
            Dictionary<string, object> result = new Dictionary<string, object>();
            DataTable tb = new DataTable();
            TableFill(ref tb, sql, dbi);
            if (tb.Rows.Count > 0)
                foreach (DataColumn col in tb.Columns)
                    result[col.ColumnName] = tb.Rows[0][col];
            return result;
        }

        public long GetInt64(string sql, long defaultValue, DataBaseInfo dbi)
        {
            object value = GetValue(sql, null, dbi);
            // GetValue already turns no row, a DBNull and a failure into null, so each of these
            // yields defaultValue; for example, SELECT MAX(ID) on an empty table returns DBNull,
            // hence defaultValue.
            return value == null ? defaultValue : Convert.ToInt64(value);
        }

        public string GetString(string sql, string defaultValue, DataBaseInfo dbi)
        {
            object value = GetValue(sql, null, dbi);
            return value == null ? defaultValue : value.ToString();
        }

        /// <summary>
        /// A new ID for a row of the table, from the ERP's SEQUENS_VER with this PC's KOD_PC.
        /// </summary>
        public long GetSequences(string table, DataBaseInfo dbi)
        {
            List<DataBaseParametre> parametreler = new List<DataBaseParametre>();
            // The table name goes as nvarchar sized 100 and the PC ID as bigint text that the
            // parameter converts, so neither is spliced into the SQL text.
            parametreler.Add(new DataBaseParametre("@TABLO", "nvarchar", table, 100));
            parametreler.Add(new DataBaseParametre("@KOD_PC", "bigint", Basic.PcId.ToString()));
            object value = GetValue("EXEC SEQUENS_VER @TABLO=@TABLO,@KOD_PC=@KOD_PC", parametreler, dbi);
            // A failed or empty call gives 0, so callers get 0 rather than an exception when no ID
            // could be taken.
            return value == null ? 0 : Convert.ToInt64(value);
        }

        public bool ExeCute(string sql, DataBaseInfo dbi)
        {
            // Sends an empty parameter list through the parameterised overload.
            return ExeCute(sql, new List<DataBaseParametre>(), dbi);
        }

        public bool ExeCute(string sql, List<DataBaseParametre> parametreler, DataBaseInfo dbi)
        {
            try
            {
                // Komut only binds the command to the connection, so it can be built before Open;
                // a parameter type Enum.Parse cannot read throws there and is logged like a SQL
                // error, with false.
                using (SqlConnection con = new SqlConnection(dbi.ConnectionString()))
                using (SqlCommand cmd = Komut(sql, parametreler, con))
                {
                    con.Open();
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logla(sql, ex);
                return false;
            }
        }

        /// <summary>
        /// Runs every statement in one transaction: all are written, or none and false.
        /// </summary>
        public bool ExeCute(List<string> sqlList, DataBaseInfo dbi)
        {
            // Holds the statement being run so the outer catch logs the one that failed; it stays
            // empty when opening the connection or the transaction fails.
            string sql = string.Empty;
            try
            {
                using (SqlConnection con = new SqlConnection(dbi.ConnectionString()))
                {
                    con.Open();
                    using (SqlTransaction tran = con.BeginTransaction())
                    {
                        try
                        {
                            foreach (string item in sqlList)
                            {
                                sql = item;
                                using (SqlCommand cmd = new SqlCommand(item, con, tran))
                                    cmd.ExecuteNonQuery();
                            }
                            tran.Commit();
                            // An empty list commits an empty transaction and still returns true.
                            return true;
                        }
                        catch (Exception)
                        {
                            // Undoes every statement already run in this transaction, then
                            // rethrows so the outer catch logs and returns false.
                            tran.Rollback();
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logla(sql, ex);
                return false;
            }
        }

        /// <summary>
        /// Refills the same DataTable object, its rows replaced, so references held elsewhere stay
        /// valid.
        /// </summary>
        public void TableFill(ref DataTable tb, string sql, DataBaseInfo dbi)
        {
            TableFill(ref tb, sql, new List<DataBaseParametre>(), dbi);
        }

        /// <summary>
        /// tb is taken by ref but only cleared and filled, never replaced by a new table.
        /// </summary>
        public void TableFill(ref DataTable tb, string sql, List<DataBaseParametre> parametreler, DataBaseInfo dbi)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(dbi.ConnectionString()))
                using (SqlCommand cmd = Komut(sql, parametreler, con))
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // SqlDataAdapter.Fill opens the closed connection itself and closes it again,
                    // hence no Open here. Rows are cleared first so a refill replaces rather than
                    // appends; existing columns stay, and Fill adds any new ones the query
                    // returns.
                    tb.Clear();
                    da.Fill(tb);
                }
            }
            catch (Exception ex)
            {
                // The caller gets no signal: tb is left as it was when the exception hit, so it is
                // empty if Clear already ran and keeps its old rows if Komut threw first.
                Logla(sql, ex);
            }
        }

        object GetValue(string sql, List<DataBaseParametre> parametreler, DataBaseInfo dbi)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(dbi.ConnectionString()))
                using (SqlCommand cmd = Komut(sql, parametreler ?? new List<DataBaseParametre>(), con))
                {
                    con.Open();
                    object value = cmd.ExecuteScalar();
                    // ExecuteScalar reads the first column of the first row; null for no rows and
                    // DBNull for a NULL value are both mapped to null.
                    return value == null || value == DBNull.Value ? null : value;
                }
            }
            catch (Exception ex)
            {
                Logla(sql, ex);
                return null;
            }
        }

        /// <summary>
        /// Each DataBaseParametre becomes a SqlParameter typed by its ParametreType read as a
        /// SqlDbType name, sized by TypeSize when above 0.
        /// </summary>
        SqlCommand Komut(string sql, List<DataBaseParametre> parametreler, SqlConnection con)
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            foreach (DataBaseParametre p in parametreler)
            {
                // The type name is matched without regard to case, so "bigint" gives
                // SqlDbType.BigInt and "nvarchar" gives SqlDbType.NVarChar.
                SqlParameter sp = cmd.Parameters.Add(p.ParametreName, (SqlDbType)Enum.Parse(typeof(SqlDbType), p.ParametreType, true));
                // A size of 0 or less leaves Size unset, for the provider to infer.
                if (p.TypeSize > 0)
                    sp.Size = p.TypeSize;
                // A null value is sent as DBNull.Value, that is SQL NULL, because a SqlParameter
                // whose Value is null is treated as not supplied.
                sp.Value = (object)p.ParametreValue ?? DBNull.Value;
            }
            return cmd;
        }

        void Logla(string sql, Exception ex)
        {
            // A SqlException goes to the WriteLog overload for that type, and any other exception
            // goes to the general one; both log at Error with the SQL text, or with the method
            // name for ConnectionTest.
            if (ex is SqlException)
                commander.WriteLog(LogLevel.Error, sql, (SqlException)ex);
            else
                commander.WriteLog(LogLevel.Error, sql, ex);
        }
    }
}
