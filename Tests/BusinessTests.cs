/*
 * Checks the business classes against a shared database. Articles must keep every field and long
 * text, reviews must raise the article's count, messages must list newest first, and categories
 * must sort by Position. Each test tags its rows with its own TypeID or LevelNum, so its lookups
 * find only its own rows. The "Database" collection keeps these classes from running in parallel
 * with the other database tests.
 */
using DataAccess;
using DataBusiness;
using DataEntity;
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class BusinessTests
    {
        [Fact]
        public void ArticleIsStoredWhole()
        {
            // Ten thousand copies of one Chinese character; the round trip shows AContent is
            // neither cut short nor altered for non-ASCII text.
            string content = new string('文', 10000);
            ArticleEntity article = new ArticleEntity { TypeID = 701, ATitle = "Title", ABrief = "Brief", AContent = content, ClickNum = 3, IsDel = true, Position = 2 };
            Assert.Equal(1, new ArticleBusiness().Add(article));
            DataRow row = SampleAccess.GetMoreRow("select * from ArticleTable where TypeID = 701").Tables[0].Rows[0];
            Assert.Equal(content, row["AContent"]);
            // ReviewNum is not on ArticleEntity, so the 0 is what a newly stored article is
            // expected to hold.
            Assert.Equal(new object[] { "Title", "Brief", 3, true, 2, 0 },
                new[] { row["ATitle"], row["ABrief"], row["ClickNum"], row["IsDel"], row["Position"], row["ReviewNum"] });
        }

        [Fact]
        public void ArticleWithNullTextIsNotStored()
        {
            // With AContent left null, Add returns -1 and writes nothing, rather than throwing.
            Assert.Equal(-1, new ArticleBusiness().Add(new ArticleEntity { TypeID = 702, ATitle = "Title", ABrief = "Brief" }));
            Assert.Equal(0, SampleAccess.GetCount("select count(*) from ArticleTable where TypeID = 702"));
        }

        [Fact]
        public void ReviewIsStoredAndCounted()
        {
            new ArticleBusiness().Add(new ArticleEntity { TypeID = 703, ATitle = "Reviewed", ABrief = "", AContent = "" });
            // GetCount returns the first cell of the result as an int, so it serves here to read
            // the new article's ID.
            int aID = SampleAccess.GetCount("select ID from ArticleTable where TypeID = 703");
            ArticleReviewBusiness reviews = new ArticleReviewBusiness();
            Assert.Equal(1, reviews.Add(new ArticleReviewEntity { AId = aID, UserName = "reader", RContent = "Good" }));
            Assert.Equal(1, reviews.AddReviewNum(aID));
            Assert.Equal("Good", SampleAccess.GetOneItem("select RContent from ArticleReviewTable where AID = " + aID));
            // One AddReviewNum call moves ReviewNum from its starting 0 to 1.
            Assert.Equal(1, SampleAccess.GetCount("select ReviewNum from ArticleTable where ID = " + aID));
        }

        [Fact]
        public void MessagesAreListedNewestFirst()
        {
            LeaveWordBusiness leaveWords = new LeaveWordBusiness();
            Assert.Equal(1, leaveWords.Add(new LeaveWordEntity { Title = "first", LeaveWord = "one" }));
            Assert.Equal(1, leaveWords.Add(new LeaveWordEntity { Title = "second", LeaveWord = "two" }));
            DataRowCollection rows = leaveWords.GetDataSet().Tables[0].Rows;
            // The later message comes back as row 0, so GetDataSet lists newest first.
            Assert.Equal(new object[] { "two", "one" }, new[] { rows[0]["LeaveWord"], rows[1]["LeaveWord"] });
        }

        [Fact]
        public void CategoriesComeByPosition()
        {
            // AddType returns the new category's ID, which becomes the parent of the next two.
            int root = DatabaseFixture.AddType(0, "root", 801, 1);
            // "second" is inserted before "first", so only sorting by Position (2 versus 1) can
            // put "first" ahead.
            DatabaseFixture.AddType(root, "second", 802, 2);
            DatabaseFixture.AddType(root, "first", 802, 1);
            TypeBusiness types = new TypeBusiness();
            Assert.Equal(new object[] { "first", "second" }, DatabaseFixture.Column(types.GetAllByNode(root), "TypeCName"));
            Assert.Equal(new object[] { "first", "second" }, DatabaseFixture.Column(types.GetAllByLevelNum(802), "TypeCName"));
            DataSet all = types.GetAll();
            // GetAll returns just these two columns and every row of TypeTable, including other
            // tests' categories.
            Assert.Equal(new[] { "ID", "TypeCName" }, all.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            object[] names = DatabaseFixture.Column(all, "TypeCName");
            Assert.Equal(SampleAccess.GetCount("select count(*) from TypeTable"), names.Length);
            // Other tests share TypeTable, so only the relative order of these two names is
            // checked.
            Assert.True(Array.IndexOf(names, "first") < Array.IndexOf(names, "second"));
        }
    }
}
