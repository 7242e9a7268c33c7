/*
 * Runs SQL text or stored procedures against one connection string from the application config and
 * returns affected-row counts, a copied first row, a whole DataSet or a scalar. Every public pair
 * has a one-argument overload that passes null parameters to the full overload. The full overload
 * opens a fresh connection, lets CreateCommand prepare the command and runs it. It then clears the
 * parameters and returns while the using block closes the connection.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace DataAccess
{
    public class SampleAccess
    {
        /// <summary>
        /// Read once, when the class is first used; if the config has no "SampleAccess" entry, that
        /// first use fails with a TypeInitializationException.
        /// </summary>
        static string dataBaseString = ConfigurationManager.ConnectionStrings["SampleAccess"].ConnectionString;

        #region 创建SqlCommand
        /// <summary>
        /// Prepares the caller's connection and command in place and leaves the connection open;
        /// the caller's using block must dispose it.
        /// </summary>
        static void CreateCommand(SqlConnection conn, SqlCommand cmd, string cmdText, params SqlParameter[] prams)
        {

            conn.ConnectionString = dataBaseString;

            // Only a closed connection is opened. Each caller passes a new SqlConnection, so in
            // practice it is always opened here.
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            //如果SQL语句中带有空格，判定为普通CommandText，再缺省判定为存储过程
            if (cmdText.Contains(" "))
            {
                cmd.CommandType = CommandType.Text;
            }
            else
            {
                cmd.CommandType = CommandType.StoredProcedure;
            }
            // The one-argument overloads pass null here, so the command runs with no parameters.
            if (prams != null)
            {
                foreach (SqlParameter para in prams)
                {
                    cmd.Parameters.Add(para);
                }
            }
        }
        #endregion
        #region 增加数据库中的数据

        public static int Add(string cmdText)
        {
            // Passing null as the params array makes prams itself null rather than an array
            // holding one null element.
            return Add(cmdText, null);
        }
        /// <summary>
        /// 执行sql语句/ 存储过程 返回受影响的行数
        /// </summary>
        /// <param name="cmdText">T-SQL语句/存储过程的名字(带@参数)</param>
        /// <param name="prams">参数集合(可以为空)</param>
        /// <returns>返回受影响的行数</returns>
        public static int Add(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                // Returns the number of rows affected. With SET NOCOUNT ON in a procedure, this
                // can be -1.
                int rNumber = cmd.ExecuteNonQuery();
                // Detaches the SqlParameter objects so the same objects can be added to another
                // command later. A parameter that still belongs to one collection cannot be added
                // to another.
                cmd.Parameters.Clear();
                return rNumber;
            }
        }
        #endregion

        #region 修改数据库中的数据
        public static int Edit(string cmdText)
        {
            return Edit(cmdText, null);
        }
        /// <summary>
        /// Same steps as Add; the separate name only shows the intent at the call site.
        /// </summary>
        public static int Edit(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                int rNumber = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rNumber;
            }

        }
        #endregion

        #region 删除数据库中的数据
        #region 删除一行数据
        public static int DeleteOneRow(string cmdText)
        {
            return DeleteOneRow(cmdText, null);
        }
        /// <summary>
        /// Same steps as Add; nothing checks that only one row changed.
        /// </summary>
        public static int DeleteOneRow(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                int rNumber = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rNumber;
            }

        }
        #endregion
        #region 删除多行数据
        public static int DeleteMoreRow(string cmdText)
        {
            return DeleteMoreRow(cmdText, null);
        }
        /// <summary>
        /// Same steps as Add; the returned count may be any number of rows.
        /// </summary>
        public static int DeleteMoreRow(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                int rNumber = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rNumber;
            }
        }
        #endregion
        #endregion
        #region 数据库的查询
        #region 查询一行数据

        public static DataRow GetOneRow(string cmdText)
        {
            return GetOneRow(cmdText, null);
        }

        public static DataRow GetOneRow(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                // Fill uses the already open connection and leaves it open, so the using block
                // still closes it.
                sda.Fill(ds);
                cmd.Parameters.Clear();
                // A standalone row whose table starts with no columns; if no rows come back, it is
                // returned with zero columns.
                DataRow dataRow = new DataTable().NewRow();
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataColumn col in ds.Tables[0].Columns)
                    {
                        dataRow.Table.Columns.Add(col.ColumnName);
                        // Each column is copied as a string, so types are lost and DBNull becomes
                        // an empty string. For example, Age 30 becomes "30".
                        dataRow[col.ColumnName] = Convert.ToString(ds.Tables[0].Rows[0][col.ColumnName]);
                    }
                }
                // Only the first row of the first result table is kept; any further rows or tables
                // are dropped.
                return dataRow;

            }

        }
        #endregion

        #region 查询多行数据

        public static DataSet GetMoreRow(string cmdText)
        {
            return GetMoreRow(cmdText, null);
        }

        public static DataSet GetMoreRow(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                cmd.Parameters.Clear();
                // The DataSet is disconnected, so the caller can still read it after the
                // connection is closed.
                return ds;
            }
        }
        #endregion
        #region 查询一项
        public static object GetOneItem(string cmdText)
        {
            return GetOneItem(cmdText, null);
        }

        public static object GetOneItem(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                // Returns the first column of the first row, null when there are no rows, and
                // DBNull when that value is NULL.
                object rNumber = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return rNumber;
            }

        }
        #endregion
        #region 求行数

        public static int GetCount(string cmdText)
        {
            return GetCount(cmdText, null);
        }

        public static int GetCount(string cmdText, params SqlParameter[] prams)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                SqlCommand cmd = new SqlCommand();
                CreateCommand(conn, cmd, cmdText, prams);
                int n = 0;
                object result = cmd.ExecuteScalar();
                // A query that returns no rows gives 0. For example, "SELECT COUNT(*) FROM T" on
                // 42 rows gives 42.
                if (result == null)
                    n = 0;
                else
                    n = Convert.ToInt32(result);
                cmd.Parameters.Clear();
                return n;
            }
        }
        #endregion
        #endregion
    }
}
