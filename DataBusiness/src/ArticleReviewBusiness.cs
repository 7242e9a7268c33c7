/*
 * Writes article reviews: Add inserts a review row linked to an article by AID, and AddReviewNum
 * bumps that article's ReviewNum counter in ArticleTable. Nothing here ties the two together, so a
 * caller wanting the counter to follow the reviews runs both. Each returns -1 only when
 * SampleAccess throws.
 */
using DataAccess;
using DataEntity;
using System;
using System.Data.SqlClient;

namespace DataBusiness
{
    public class ArticleReviewBusiness
    {
        public int Add(ArticleReviewEntity articleReview)
        {
            string sql = "insert into ArticleReviewTable(AID,UserName,RContent) values(@AID,@UserName,@RContent)";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@AID",articleReview.AId),
                new SqlParameter("@UserName",articleReview.UserName),
                new SqlParameter("@RContent",articleReview.RContent)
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

        public int AddReviewNum(int aID)
        {
            // The increment is done by the database in one statement, so no read-then-write is
            // needed here. A NULL ReviewNum stays NULL, since NULL+1 is NULL in SQL, and an
            // unknown ID updates no row.
            string sql = "update ArticleTable set ReviewNum = ReviewNum+1 where ID = @ID";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ID",aID)
             };
            // The update also runs through SampleAccess.Add, and -1 is returned only if that call
            // throws.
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
