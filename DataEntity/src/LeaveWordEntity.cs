namespace DataEntity
{
    /// <summary>
    /// 留言：LeaveWordBusiness.Add 写入 LeaveWord 表的一行
    /// </summary>
    public class LeaveWordEntity
    {
        public string Title { get; set; }
        public string LeaveWord { get; set; }
    }
}
