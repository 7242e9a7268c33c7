namespace DataEntity
{
    /// <summary>
    /// 文章评论：ArticleReviewBusiness.Add 写入 ArticleReviewTable 的一行
    /// </summary>
    public class ArticleReviewEntity
    {
        public int AId { get; set; }
        public string UserName { get; set; }
        public string RContent { get; set; }
    }
}
