/*
 * Pins down what SampleAccess returns on the shared database. Statements give rows affected, and
 * queries give a DataSet, a DataRow, a single value or an int. An empty result gives an empty row,
 * null or zero. Text with no space is sent as a stored procedure, and a failed statement throws
 * without blocking the next call.
 */
using DataAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class SampleAccessTests
    {
        [Fact]
        public void StatementsReturnRowsAffected()
        {
            Assert.Equal(1, SampleAccess.Add("insert into MyTechnic(PID,OrderNum) values(@PID,1)", new SqlParameter("@PID", 501)));
            Assert.Equal(1, SampleAccess.Add("insert into MyTechnic(PID,OrderNum) values(501,2)"));
            // Both rows inserted for PID 501 match, so Edit reports 2.
            Assert.Equal(2, SampleAccess.Edit("update MyTechnic set OrderNum = OrderNum + 10 where PID = @PID", new SqlParameter("@PID", 501)));
            // An update that matches nothing returns 0, not an error.
            Assert.Equal(0, SampleAccess.Edit("update MyTechnic set OrderNum = 0 where PID = 502"));
            // After adding 10, OrderNum holds 11 and 12; deleting 11 leaves exactly one row for
            // DeleteMoreRow.
            Assert.Equal(1, SampleAccess.DeleteOneRow("delete from MyTechnic where PID = 501 and OrderNum = @OrderNum", new SqlParameter("@OrderNum", 11)));
            Assert.Equal(1, SampleAccess.DeleteMoreRow("delete from MyTechnic where PID = 501"));
        }

        [Fact]
        public void QueriesReadTheRows()
        {
            SampleAccess.Add("insert into ArticleTable(TypeID,ATitle,IsDel,Position) values(@TypeID,@ATitle,@IsDel,@Position)",
                new SqlParameter("@TypeID", 601), new SqlParameter("@ATitle", "query"),
                new SqlParameter("@IsDel", true), new SqlParameter("@Position", DBNull.Value));
            DataTable table = SampleAccess.GetMoreRow("select ID, ATitle, IsDel, Position from ArticleTable where TypeID = @TypeID",
                new SqlParameter("@TypeID", 601)).Tables[0];
            Assert.Equal(new[] { "ID", "ATitle", "IsDel", "Position" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // GetMoreRow keeps typed values: ID is an int, and the NULL Position stays DBNull.
            Assert.IsType<int>(table.Rows[0]["ID"]);
            Assert.Equal(new object[] { "query", true, DBNull.Value }, table.Rows[0].ItemArray.Skip(1));
            Assert.Single(SampleAccess.GetMoreRow("select * from ArticleTable where TypeID = 601").Tables[0].Rows);

            DataRow row = SampleAccess.GetOneRow("select TypeID, Position from ArticleTable where TypeID = @TypeID", new SqlParameter("@TypeID", 601));
            // GetOneRow gives every value as a string instead, so TypeID 601 reads "601" and the
            // NULL Position reads "".
            Assert.Equal(new object[] { "601", "" }, row.ItemArray);
            Assert.Equal("query", SampleAccess.GetOneItem("select ATitle from ArticleTable where TypeID = 601"));
            Assert.Equal(1, SampleAccess.GetCount("select count(*) from ArticleTable where TypeID = @TypeID", new SqlParameter("@TypeID", 601)));
        }

        [Fact]
        public void NoRowGivesEmptyRowNullAndZero()
        {
            // No matching row gives a DataRow with no columns rather than null.
            Assert.Empty(SampleAccess.GetOneRow("select * from TypeTable where PID = -1").Table.Columns);
            Assert.Null(SampleAccess.GetOneItem("select ID from TypeTable where PID = -1"));
            // GetCount gives 0 when the query returns no row at all, not only when a count is
            // zero.
            Assert.Equal(0, SampleAccess.GetCount("select ID from TypeTable where PID = -1"));
        }

        [Fact]
        public void TextWithoutSpaceGoesOutAsStoredProcedure()
        {
            // The name has no space, so it is sent as a stored procedure; the server's error names
            // it as such, which shows how the text was sent.
            SqlException ex = Assert.Throws<SqlException>(() => SampleAccess.GetMoreRow("GetAllTypes"));
            Assert.Contains("stored procedure 'GetAllTypes'", ex.Message);
        }

        [Fact]
        public void BadStatementThrowsAndTheNextCallWorks()
        {
            Assert.Throws<SqlException>(() => SampleAccess.Add("insert into NoSuchTable values(1)"));
            // This simple query must still succeed after the failure, showing the exception leaves
            // SampleAccess usable.
            Assert.Equal(1, SampleAccess.GetCount("select 1"));
        }
    }
}
