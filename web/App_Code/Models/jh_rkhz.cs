namespace Models
{
    /// <summary>
    /// jh_rkhz:table
    /// </summary>
    public class jh_rkhz
    {
        /// <summary>
        /// Declaring the parameterless constructor keeps it available if other constructors are
        /// added. hsje and is_sc are nullable, so a missing value stays null and is never read as
        /// 0.
        /// </summary>
        public jh_rkhz()
        { }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string djbh { get; set; }
        /// <summary>
        /// 单据标识
        /// </summary>
        public string djbs { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string djlx { get; set; }
        /// <summary>
        /// 做帐本位币
        /// </summary>
        public string bendian { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string rq { get; set; }
        /// <summary>
        /// 往来单位编号
        /// </summary>
        public string dwbh { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string ywy { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal? hsje { get; set; }
        /// <summary>
        /// 已生成
        /// </summary>
        public int? is_sc { get; set; }
    }
}
