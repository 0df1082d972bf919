namespace Models
{
    //发票打印

    public  class BaseImg
    {
        /// <summary>
        /// 单据编号或报告箱索引
        /// </summary>
        public string dzyid { get; set; }
    }


    
    /// <summary>
    /// Inherits dzyid from BaseImg, so each instance holds both dzyid and its own djbh, and nothing
    /// here keeps the two equal. The dates rq and ontime are plain strings, so their format is
    /// never checked.
    /// </summary>
    public class fapiaoimg:BaseImg
    {

        public fapiaoimg()
        { }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string djbh { get; set; }
        /// <summary>
        /// 单据顺序号
        /// </summary>
        public int dj_sn { get; set; }
        /// <summary>
        /// 商品id
        /// </summary>
        public string spid { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string pihao { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string rq { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ontime { get; set; }
        /// <summary>
        /// 物种鉴别
        /// </summary>
        public string wzjl { get; set; }
        /// <summary>
        /// 图片url
        /// </summary>
        public string phurl { get; set; }

        /// <summary>
        /// 发票编号
        /// </summary>
        public string flbh { get; set; }
    }
}
