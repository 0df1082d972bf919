namespace Models
{
    /// <summary>
    /// Customer/supplier scan record; tplx holds the qualification number zzbh, which is what
    /// DeleteZiZhi checks before removing a category.
    /// </summary>
    public class dwimg : BaseImg
    {
        public dwimg()
        {
        }

        /// <summary>
        /// 验证编号：单位验证用
        /// </summary>
        public string yjbh { get; set; }

        /// <summary>
        /// 编号图片本地URL：单位验证用
        /// </summary>
        public string bhurl { get; set; }

        /// <summary>
        /// 日期：单位验证用
        /// </summary>
        public string rq { get; set; }

        /// <summary>
        /// 上传时间：单位验证用
        /// </summary>
        public string ontime { get; set; }

        /// <summary>
        /// 图片类型：单位验证用
        /// </summary>
        public string tplx { get; set; }

        /// <summary>
        /// 本地图片URL：单位验证用
        /// </summary>
        public string oldurl { get; set; }

        /// <summary>
        /// 验证内容：单位验证用
        /// </summary>
        public string wzlj { get; set; }
    }
}
