/*
 * Static wrappers over SampleAccess for the TypeTable tree, the MyTechnic list and raw SQL. Reads
 * return a DataSet, writes return an int and the node checks return a bool. Every method catches
 * exceptions from SampleAccess and returns its starting value instead: an empty DataSet, 0 or
 * false. Lookups by parent bind the ID to PID through a parameter, while the table-name, subquery
 * and raw-statement methods run caller text as written.
 */
using DataAccess;
using DataEntity;
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
namespace DataBusiness
{
    /// <summary>
    /// 提供给上层调用的样例（示例）
    /// </summary>
    public class SampleBusiness
    {
        /// <summary>
        /// 调用数据访问类函数完成功能
        /// </summary>
        /// <returns>返回可能多行的DataTable</returns>
        public static DataSet GetMoreRow()
        {
            string sql = "select * from TypeTable";

            // Starting from an empty DataSet means a thrown query yields an empty set rather than
            // null. If SampleAccess itself returns null, that null is passed on.
            DataSet dt = new DataSet();
            try
            {
                dt = SampleAccess.GetMoreRow(sql);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// 调用数据访问类函数完成功能
        /// </summary>
        /// <returns>返回可能多行的DataTable</returns>
        public static DataSet GetMoreRowByTableName(string tableName)
        {
            // tableName is inserted verbatim. An unknown name makes GetMoreRow throw, and the
            // empty DataSet is returned instead.
            string sql = string.Format("select * from {0}", tableName);

            DataSet dt = new DataSet();
            try
            {
                dt = SampleAccess.GetMoreRow(sql);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }

            return dt;
        }

        public static DataSet GetMoreRowBySql(string cmdText)
        {
            // The caller's statement becomes a derived table named a, since SQL Server requires an
            // alias on a subquery in FROM.
            string sql = string.Format("select * from ({0}) a ",cmdText);

            DataSet dt = new DataSet();
            try
            {
                dt = SampleAccess.GetMoreRow(sql);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }

            return dt;
        }

        /// <summary>
        /// 调用数据访问类函数完成功能
        /// </summary>
        /// <returns>返回可能多行的DataTable</returns>
        public static DataSet GetMoreRow(string typeID)
        {
            // Returns the direct children of a node, meaning the rows whose PID equals typeID.
            string sql = "select * from TypeTable where PID = @TypeID";
            SqlParameter[] parameters = new SqlParameter[]
             {
                 new SqlParameter("@TypeID",typeID)
             };
            DataSet dt = new DataSet();
            try
            {
                dt = SampleAccess.GetMoreRow(sql, parameters);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return dt;
        }

        /// <summary>
        /// 调用数据访问类函数完成功能
        /// </summary>
        /// <returns>返回可能多行的DataTable</returns>
        public static DataSet GetAllRow(string typeID)
        {
            // Same query as GetMoreRow(string), but a null typeID is sent as DBNull.Value. Because
            // PID = NULL is never true under standard NULL comparison, that case returns no rows.
            string sql = "select * from TypeTable where PID = @TypeID";
            SqlParameter[] parameters = new SqlParameter[]
             {
                 new SqlParameter("@TypeID",(object)typeID ?? DBNull.Value)
             };

            DataSet dt = new DataSet();
            try
            {
                dt = SampleAccess.GetMoreRow(sql, parameters);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }

            return dt;
        }

        /// <summary>
        /// 判断是否有子节点
        /// </summary>
        /// <param name="id">主键ID</param>
        /// <returns></returns>
        public static bool HasChildNode(string id)
        {
            string sql = "select ID from TypeTable where PID = @TypeID";
            SqlParameter[] parameters = new SqlParameter[]
             {
                 new SqlParameter("@TypeID",id)
             };
            bool result = false;
            try
            {
                // The single value GetOneItem returns is converted to int. If it is null,
                // Convert.ToInt32 gives 0, and a failed conversion is caught, so both cases report
                // false.
                int count = Convert.ToInt32(SampleAccess.GetOneItem(sql, parameters));
                if (count > 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }

            return result;
        }

        public static DataSet GetMyTechnic(string typeID)
        {
            // Only rows with an OrderNum and DelFlag 0 are returned, sorted by OrderNum. A null
            // typeID becomes DBNull.Value and so matches no PID.
            string sql = "select * from MyTechnic where OrderNum is not null and DelFlag = 0 and PID = @TypeID order by OrderNum";
            SqlParameter[] parameters = new SqlParameter[]
             {
                 new SqlParameter("@TypeID",(object)typeID ?? DBNull.Value)
             };

            DataSet dt = new DataSet();
            try
            {
                dt = SampleAccess.GetMoreRow(sql, parameters);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }

            return dt;
        }

        /// <summary>
        /// 判断是否有子节点
        /// </summary>
        /// <param name="id">主键ID</param>
        /// <returns></returns>
        public static bool HasMyTechnicNode(string id)
        {
            // Uses the same filter as GetMyTechnic, so a node counts as having children only if a
            // child with an OrderNum and DelFlag 0 exists.
            string sql = "select ID from MyTechnic where OrderNum is not null and DelFlag = 0 and  PID = @TypeID order by OrderNum" ;
            SqlParameter[] parameters = new SqlParameter[]
             {
                 new SqlParameter("@TypeID",id)
             };
            bool result = false;
            try
            {
                // As in HasChildNode, a null value converts to 0 and gives false, and any
                // exception also gives false.
                int count = Convert.ToInt32(SampleAccess.GetOneItem(sql, parameters));
                if (count > 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }

            return result;
        }

        public static int Add(string sql)
        {
            // These raw-SQL writes report a thrown call as 0, where the entity Add methods use -1.
            int result = 0;
            try
            { result = SampleAccess.Add(sql); }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return result;
        }

        public static int Edit(string sql)
        {
            // The statement goes to SampleAccess.Edit unchanged, and 0 is returned if it throws.
            int result = 0;
            try
            { result = SampleAccess.Edit(sql); }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return result;
        }

        public static int Delete(string sql)
        {
            // The caller's statement is passed as is to SampleAccess.DeleteOneRow, and 0 is
            // returned on exception.
            int result = 0;
            try
            { result = SampleAccess.DeleteOneRow(sql); }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return result;
        }

    }
}
