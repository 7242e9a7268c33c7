/*
 * Stores and lists guest messages in the LeaveWord table. Add inserts a title and message as
 * parameters and returns -1 if SampleAccess.Add throws. GetDataSet returns every row, highest ID
 * first.
 */
using DataAccess;
using DataEntity;
using System;
using System.Data.SqlClient;

namespace DataBusiness
{
    public class LeaveWordBusiness
    {
        public int Add(LeaveWordEntity leaveWord)
        {
            string sql = "insert into LeaveWord(Title,LeaveWord) values(@Title,@LeaveWord)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Title",leaveWord.Title),
                new SqlParameter("@LeaveWord",leaveWord.LeaveWord)
             };
            int result = -1;
            try
            { result = SampleAccess.Add(sql, parameters); }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return result;
        }

        public System.Data.DataSet GetDataSet()
        {
            string sql = "select * from LeaveWord order by ID desc";
           // dt stays null if the query throws, so callers must check for null before reading
           // Tables.
           System.Data.DataSet dt = null;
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
    }
}
