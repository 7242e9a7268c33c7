/*
 * Runs the data layer end to end against the database. It stores two messages and prints them as
 * JSON, then stores an article. It attaches a review to the newest article ID and raises that
 * article's review count. Finally it prints the article count and the first page of five articles,
 * highest ID first.
 */
using DataAccess;
using DataBusiness;
using DataEntity;
using System;
using System.Data.SqlClient;

namespace Example
{
    /// <summary>
    /// Calls a few jobs of the data layer as the site would: messages, an article, its review, a page.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            LeaveWordBusiness leaveWords = new LeaveWordBusiness();
            leaveWords.Add(new LeaveWordEntity { Title = "Hello", LeaveWord = "First message" });
            leaveWords.Add(new LeaveWordEntity { Title = "Again", LeaveWord = "Second message" });
            Console.WriteLine("Messages: " + CommonUtil.GetJsonString(leaveWords.GetDataSet()));

            ArticleEntity article = new ArticleEntity { TypeID = 1, ATitle = "Data layers", ABrief = "How the site keeps its data", AContent = "Two parts and the entities.", Position = 1 };
            Console.WriteLine("Article stored: " + new ArticleBusiness().Add(article));
            // Add reports a status (1 when stored), not the new ID, so the article's ID is read
            // back as the highest ID in the table.
            int aID = Convert.ToInt32(SampleAccess.GetOneItem("select max(ID) from ArticleTable"));
            ArticleReviewBusiness reviews = new ArticleReviewBusiness();
            reviews.Add(new ArticleReviewEntity { AId = aID, UserName = "reader", RContent = "Useful" });
            // Storing the review does not change ReviewNum on the article; only this separate call
            // raises it, so both calls are needed for the count to match.
            reviews.AddReviewNum(aID);
            Console.WriteLine("ReviewNum: " + SampleAccess.GetOneItem("select ReviewNum from ArticleTable where ID = @ID", new SqlParameter("@ID", aID)));

            Console.WriteLine("Articles: " + CommonUtil.GetCountByTableName("ArticleTable"));
            // Arguments are order field, direction, page size, page number, then table: here the
            // five highest IDs.
            Console.WriteLine("Page 1: " + CommonUtil.GetJsonString(CommonUtil.PaginationByTableName("ID", "desc", 5, 1, "ArticleTable")));
        }
    }
}
