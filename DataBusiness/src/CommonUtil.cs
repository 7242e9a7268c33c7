/*
 * Static helpers that turn query results into JSON and that page or count rows. GetJsonString maps
 * each row of the first table to a Hashtable of column name to value and serializes the list with
 * Json.NET. The pagination methods number rows with ROW_NUMBER inside a CTE and keep one page. The
 * count methods and IsLeaf hand a COUNT or other query to SampleAccess.GetCount. Table names, sort
 * fields and inner queries are spliced into the SQL text as given, so callers pass them ready to
 * run.
 */
using DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataBusiness
{
    public class CommonUtil
    {
        public static string GetJsonString(string sql)
        {
            DataSet dt = SampleAccess.GetMoreRow(sql);
            // Returns "" both when the DataSet is null and when its first table has no rows, so an
            // empty result is "" here rather than "[]".
            if (null != dt && dt.Tables[0].Rows.Count > 0)
            {
                string result = "";
                //定义集合
                IList<Hashtable> arrList = new List<Hashtable>();

                try
                {


                    foreach (DataRow dataRow in dt.Tables[0].Rows)
                    {

                        Hashtable ht = new Hashtable();//实例化一个空的哈希表                   

                        foreach (DataColumn dataColumn in dt.Tables[0].Columns)
                        {
                            //Hashtable 中Add(key,value)
                            //把dataRow各列名称和dataRow[""]对应的各列数据写入Hashtable
                            ht.Add(dataColumn.ColumnName, dataRow[dataColumn.ColumnName]);
                        }
                        arrList.Add(ht);//动态数组添加新的行数据(以键值对存储的Hashtable类型)                       
                    }

                    // result is set only after every row has been copied, so an exception part-way
                    // through leaves it as "".
                    result = JsonConvert.SerializeObject(arrList);
                }
                catch (Exception ex)
                {
                    String msg = ex.Message;
                }
                return result;
            }
            return "";
        }

        /// <summary>
        /// Unlike the SQL overload, an empty first table serializes to "[]". A null or table-less
        /// DataSet throws inside the try and yields "".
        /// </summary>
        public static string GetJsonString(DataSet ds)
        {
            string result = "";
            //定义集合
            IList<Hashtable> arrList = new List<Hashtable>();

            try
            {


                foreach (DataRow dataRow in ds.Tables[0].Rows)
                {

                    Hashtable ht = new Hashtable();//实例化一个空的哈希表                   

                    foreach (DataColumn dataColumn in ds.Tables[0].Columns)
                    {
                        //Hashtable 中Add(key,value)
                        //把dataRow各列名称和dataRow[""]对应的各列数据写入Hashtable
                        ht.Add(dataColumn.ColumnName, dataRow[dataColumn.ColumnName]);
                    }
                    arrList.Add(ht);//动态数组添加新的行数据(以键值对存储的Hashtable类型)                       
                }

                result = JsonConvert.SerializeObject(arrList);
            }
            catch (Exception)
            {
            }
            return result;

        }

        /// <summary>
        /// 分页
        /// </summary>
        public static DataSet PaginationBySQL(string field, string asc_desc, int pagesize, int start, string sqlText)
        {
            // Page numbers are 1-based: with start 3 and pagesize 10 the filter becomes Row
            // between 21 and 30, while start 0 gives -9 to 0 and so no rows. Each returned row
            // carries the extra Row column.
            string sql = @"WITH Data_DataSet AS (  SELECT ROW_NUMBER() OVER  (ORDER BY " + field + @"   "+asc_desc+" ) AS Row, *  FROM ( " + sqlText + @" ) aa ) SELECT * FROM Data_DataSet  WHERE Row between ({0}-1)* {1}+1  and {0}*{1}";
            // The caller's field, sort text and inner query are already in the string when
            // string.Format runs, so any brace in them is read as a format item. Only {0} (page)
            // and {1} (page size) belong to the template.
            sql = string.Format(sql, start, pagesize);

            return SampleAccess.GetMoreRow(sql);
        }

        /// <summary>
        /// 分页
        /// </summary>
        public static DataSet PaginationByTableName(string field, string asc_desc, int pagesize, int start,string tableName)
        {
            // Same paging arithmetic as PaginationBySQL, but numbering the rows of a whole table
            // named by the caller instead of a subquery.
            string sql = @"WITH MOVIES AS (  SELECT ROW_NUMBER() OVER  (ORDER BY " + field + @"   "+asc_desc+" ) AS Row, * FROM " + tableName + @" ) SELECT * FROM MOVIES  WHERE Row between ({0}-1)* {1}+1  and {0}*{1}";
            sql = string.Format(sql, start, pagesize);

            return SampleAccess.GetMoreRow(sql);
        }

        /// <summary>
        /// 取得记录数
        /// </summary>
        public static int GetCountByTableName(string tableName)
        {
            // The name is inserted verbatim and aliased datatable, so it must be a table or view
            // name that SQL Server accepts as is.
            string sql = string.Format("select Count(*) from {0} datatable", tableName);

            return SampleAccess.GetCount(sql);
        }

        public static int GetCount(string tableName)
        {
            // Builds exactly the same query as GetCountByTableName.
            string sql = string.Format("select Count(*) from {0} datatable", tableName);

            return SampleAccess.GetCount(sql);
        }

        public static int GetCountBySql(string sql)
        {

            return SampleAccess.GetCount(sql);
        }

        public static bool  IsLeaf(string sql)
        {
            try
            {
                // Returns false (not a leaf) only when the count is positive. A zero count or any
                // exception from GetCount gives true.
                if (SampleAccess.GetCount(sql) > 0)
                    return false;
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
            }
            return true;
        }

    }
}
