/*
 * Reads the TypeTable category tree as ID and TypeCName pairs ordered by Position. It can return
 * all categories, one level selected by LevelNum, or the direct children of one node selected by
 * PID. Each read returns null when SampleAccess throws, whereas SampleBusiness returns an empty
 * DataSet in that case.
 */
using DataAccess;
using DataEntity;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
namespace DataBusiness
{
    public class TypeBusiness
    {
        /// <summary>
        /// Touches no database and always returns 0, whatever the state of TypeTable.
        /// </summary>
        public int Add()
        {
            int result = 0;
            return result;
        }
        /// <summary>
        /// 取得所有栏目
        /// </summary>
        public DataSet GetAll()
        {
            string sql = " select ID,TypeCName from TypeTable order by Position";
            // Starting at null means a failed query returns null, so callers check before reading
            // Tables.
            DataSet dt = null;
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
        /// 按层级取得栏目
        /// </summary>
        public DataSet GetAllByLevelNum(int  levelNum)
        {
            string sql = "select ID,TypeCName from TypeTable where LevelNum = @LevelNum order by Position";
            SqlParameter[] parameters = new SqlParameter[]
             {
                 new SqlParameter("@LevelNum",levelNum)
             };
            DataSet dt = null;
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
        /// 取得指定节点下的子栏目
        /// </summary>
        public DataSet GetAllByNode(int id)
        {
            // Only direct children are returned; deeper descendants need a further call for each
            // child ID.
            string sql = " select ID,TypeCName from TypeTable where PID = @ID order by Position";
            SqlParameter[] parameters = new SqlParameter[]
             {
                 new SqlParameter("@ID",id)
             };
            DataSet dt = null;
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

    }


}
