/*
 * Checks SampleBusiness on the shared database. It reads whole tables or any select, finds child
 * categories and MyTechnic skills under a node, and runs statements. Unlike SampleAccess, it turns
 * database errors into an empty DataSet for failed reads and 0 for failed statements.
 */
using DataAccess;
using DataBusiness;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class SampleBusinessTests
    {
        [Fact]
        public void TablesAndSelectsAreRead()
        {
            DatabaseFixture.AddType(0, "sample", 901, 1);
            int count = SampleAccess.GetCount("select count(*) from TypeTable");
            // With no argument, GetMoreRow reads all of TypeTable, so its row count matches the
            // table's.
            Assert.Equal(count, SampleBusiness.GetMoreRow().Tables[0].Rows.Count);
            Assert.Equal(count, SampleBusiness.GetMoreRowByTableName("TypeTable").Tables[0].Rows.Count);
            Assert.Equal("sample", SampleBusiness.GetMoreRowBySql("select TypeCName from TypeTable where LevelNum = 901").Tables[0].Rows[0][0]);
        }

        [Fact]
        public void FailingQueryGivesAnEmptyDataSet()
        {
            // A failed read yields a DataSet with no tables at all, so callers must check Tables
            // before indexing the first one.
            Assert.Empty(SampleBusiness.GetMoreRowByTableName("NoSuchTable").Tables);
            Assert.Empty(SampleBusiness.GetMoreRowBySql("select * from NoSuchTable").Tables);
        }

        [Fact]
        public void ChildCategoriesAreFound()
        {
            // Node IDs are passed to these methods as strings.
            string id = DatabaseFixture.AddType(0, "parent", 902, 1).ToString();
            Assert.False(SampleBusiness.HasChildNode(id));
            DatabaseFixture.AddType(int.Parse(id), "child", 903, 1);
            Assert.True(SampleBusiness.HasChildNode(id));
            // Given a node ID, GetMoreRow and GetAllRow both return that node's children.
            Assert.Equal(new object[] { "child" }, DatabaseFixture.Column(SampleBusiness.GetMoreRow(id), "TypeCName"));
            Assert.Equal(new object[] { "child" }, DatabaseFixture.Column(SampleBusiness.GetAllRow(id), "TypeCName"));
        }

        [Fact]
        public void SkillsUnderANodeComeByOrderNum()
        {
            Assert.False(SampleBusiness.HasMyTechnicNode("904"));
            SampleBusiness.Add("insert into MyTechnic(PID,OrderNum) values(904,2)");
            SampleBusiness.Add("insert into MyTechnic(PID,OrderNum) values(904,1)");
            // This row has DelFlag 1 and the next has no OrderNum; neither appears in
            // GetMyTechnic's result, which holds only 1 and 2 in ascending order.
            SampleBusiness.Add("insert into MyTechnic(PID,OrderNum,DelFlag) values(904,0,1)");
            SampleBusiness.Add("insert into MyTechnic(PID) values(904)");
            Assert.Equal(new object[] { 1, 2 }, DatabaseFixture.Column(SampleBusiness.GetMyTechnic("904"), "OrderNum"));
            Assert.True(SampleBusiness.HasMyTechnicNode("904"));
        }

        [Fact]
        public void StatementsGiveRowsAffectedOrZero()
        {
            Assert.Equal(1, SampleBusiness.Add("insert into MyTechnic(PID,OrderNum) values(905,1)"));
            Assert.Equal(1, SampleBusiness.Edit("update MyTechnic set OrderNum = 2 where PID = 905"));
            Assert.Equal(1, SampleBusiness.Delete("delete from MyTechnic where PID = 905"));
            // Errors are swallowed: a missing table gives 0, the same result as a statement that
            // matched no rows.
            Assert.Equal(0, SampleBusiness.Add("insert into NoSuchTable values(1)"));
            Assert.Equal(0, SampleBusiness.Edit("update NoSuchTable set A = 1"));
            Assert.Equal(0, SampleBusiness.Delete("delete from NoSuchTable"));
        }
    }
}
