namespace Models
{
    /// <summary>
    /// Plain data row with no checks: nothing here keeps hshj or hsje consistent with shl and dj.
    /// The amounts and is_sc are nullable, so readers must handle null apart from zero. is_th is a
    /// string, so its values are not limited to two.
    /// </summary>
    public class jh_rkmx
    {
        /// <summary>
        /// 进货单据编号
        /// </summary>
        public string djbh { get; set; }
        /// <summary>
        /// 单据项目序号
        /// </summary>
        public int dj_sn { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string rq { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string spid { get; set; }
        /// <summary>
        /// 批号-原料批号
        /// </summary>
        public string pihao { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? shl { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal? dj { get; set; }
        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal? hshj { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal? hsje { get; set; }
        /// <summary>
        /// 生产批次号
        /// </summary>
        public string pici { get; set; }
        /// <summary>
        /// 发票号码
        /// </summary>
        public string fapiaohao { get; set; }
        /// <summary>
        /// 发票批号
        /// </summary>
        public string pihao2 { get; set; }
        /// <summary>
        /// 是否已生成生产流转单
        /// </summary>
        public int? is_sc { get; set; }
        /// <summary>
        /// 是否退货
        /// </summary>
        public string is_th { get; set; }
    }
}
