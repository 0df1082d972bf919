/*
 * Holds an EGoodsType value and ten string fields that stay null unless the caller sets them. It
 * has no logic of its own, and isyz is kept as text rather than as a bool.
 */
using System.Web;


    public class GoodsSelect
    {
        public EGoodsType type { get; set; }
        public string hzflbh { get; set; }
        public string zjm { get; set; }
        public string spid { get; set; }
        public string tplx { get; set; }
        public string zzbh { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string wzlj { get; set; }
        /// <summary>
        /// 标号图片
        /// </summary>
        public string bhurl { get; set; }

        public string Pzwh { get; set; }
        public string isyz { get; set; }
        public string sccj { get; set; }
    }
