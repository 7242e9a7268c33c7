/*
 * Holds one article's fields as plain settable properties; ReviewNum is not among them, so a
 * stored article is expected to start at 0.
 */
namespace DataEntity
{
    /// <summary>
    /// 文章：ArticleBusiness.Add 写入 ArticleTable 的一行
    /// </summary>
    public class ArticleEntity
    {
        public int TypeID { get; set; }
        public string ATitle { get; set; }
        public string ABrief { get; set; }
        public string AContent { get; set; }
        public int ClickNum { get; set; }
        public bool IsDel { get; set; }
        public int Position { get; set; }
    }
}
