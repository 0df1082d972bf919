namespace Models
{
    /// <summary>
    /// Bill record keyed by djbs; dates travel as strings, not parsed here.
    /// </summary>
    public class cwk
    {
        /// <summary>
        /// 单据标识
        /// </summary>
        public string djbs { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string djlx { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string rq { get; set; }
        /// <summary>
        /// 单位编号
        /// </summary>
        public string dwbh { get; set; }
    }
}
