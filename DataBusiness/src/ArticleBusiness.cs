/*
 * Inserts one article row from an ArticleEntity through SampleAccess.Add. Every column value is
 * bound as a named SQL parameter. The outcome is returned as an int, where -1 stands for a call
 * that threw.
 */
using DataAccess;
using DataEntity;
using System;
using System.Data.SqlClient;

namespace DataBusiness
{
    public class ArticleBusiness
    {
        public  int Add(ArticleEntity article)
        {
            string sql = "insert into ArticleTable(TypeID,ATitle,ABrief,AContent,ClickNum,IsDel,Position) values(@TypeID,@ATitle,@ABrief,@AContent,@ClickNum,@IsDel,@Position)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@TypeID",article.TypeID),
                new SqlParameter("@ATitle",article.ATitle),
                new SqlParameter("@ABrief",article.ABrief),
                new SqlParameter("@AContent",article.AContent),
                new SqlParameter("@ClickNum",article.ClickNum),
                new SqlParameter("@IsDel",article.IsDel),
                new SqlParameter("@Position",article.Position)
             };
            // -1 survives only when SampleAccess.Add throws. The exception is caught and its
            // message kept in a local, so callers learn of the failure only from this return
            // value.
            int result = -1;
            try
            { result = SampleAccess.Add(sql, parameters); }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return result;
        }
    
    }
}
