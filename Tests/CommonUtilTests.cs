/*
 * Checks CommonUtil's helpers against the shared database: turning query results into JSON, paging
 * by SQL or by table name, and counting rows. Rows are inserted through SampleAccess directly,
 * with marker values in PID or AID so each test can pick out its own rows.
 */
using DataAccess;
using DataBusiness;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class CommonUtilTests
    {
        [Fact]
        public void RowsBecomeJsonKeyedByColumn()
        {
            SampleAccess.Add("insert into TypeTable(PID,TypeCName,LevelNum) values(1001,'json',1)");
            string sql = "select TypeCName, LevelNum, Position from TypeTable where PID = 1001";
            string json = CommonUtil.GetJsonString(sql);
            JObject row = (JObject)JArray.Parse(json).Single();
            Assert.Equal("json", (string)row["TypeCName"]);
            Assert.Equal(1, (int)row["LevelNum"]);
            // Position was not inserted, so its NULL becomes a JSON null rather than being dropped
            // or turned into text.
            Assert.Equal(JTokenType.Null, row["Position"].Type);
            // GetJsonString takes either SQL text or a DataSet, and both forms must give the same
            // string.
            Assert.Equal(json, CommonUtil.GetJsonString(SampleAccess.GetMoreRow(sql)));
            // No rows gives an empty string rather than an empty JSON array, so callers must check
            // before parsing.
            Assert.Equal("", CommonUtil.GetJsonString("select * from TypeTable where PID = -1"));
        }

        [Fact]
        public void PagesComeInFieldOrder()
        {
            for (int i = 1; i <= 5; i++)
                SampleAccess.Add("insert into MyTechnic(PID,OrderNum) values(1002,@OrderNum)", new SqlParameter("@OrderNum", i));
            // Page size 2, page 2, OrderNum descending over 5,4,3,2,1: page 1 is 5,4, so page 2 is
            // 3,2.
            DataSet page = CommonUtil.PaginationBySQL("OrderNum", "desc", 2, 2, "select OrderNum from MyTechnic where PID = 1002");
            Assert.Equal(new object[] { 3, 2 }, DatabaseFixture.Column(page, "OrderNum"));
            object[] ids = DatabaseFixture.Column(SampleAccess.GetMoreRow("select ID from MyTechnic order by ID"), "ID");
            // MyTechnic also holds rows from other tests, so the expected page comes from all IDs
            // in ascending order: skip 2, take 2.
            Assert.Equal(ids.Skip(2).Take(2), DatabaseFixture.Column(CommonUtil.PaginationByTableName("ID", "asc", 2, 2, "MyTechnic"), "ID"));
        }

        [Fact]
        public void RowsAreCounted()
        {
            int before = CommonUtil.GetCount("ArticleReviewTable");
            // IsLeaf is true while the count query returns 0, and false once a matching row
            // exists.
            Assert.True(CommonUtil.IsLeaf("select count(*) from ArticleReviewTable where AID = 1003"));
            SampleAccess.Add("insert into ArticleReviewTable(AID,UserName) values(1003,'counter')");
            Assert.Equal(before + 1, CommonUtil.GetCountByTableName("ArticleReviewTable"));
            // GetCount and GetCountByTableName both take a table name and must agree.
            Assert.Equal(before + 1, CommonUtil.GetCount("ArticleReviewTable"));
            Assert.Equal(1, CommonUtil.GetCountBySql("select count(*) from ArticleReviewTable where AID = 1003"));
            Assert.False(CommonUtil.IsLeaf("select count(*) from ArticleReviewTable where AID = 1003"));
        }
    }
}
