/*
 * Plain data holder for one stored file record: an integer Id plus string fields for the file
 * name, path and other text, with no logic.
 */
using System.Web;

namespace Models
{
    public class T_OtherFile
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public string RiQi { get; set; }
        public string OnTime { get; set; }
        public string FilePath { get; set; }
        public string Dzyid { get; set; }
        /// <summary>
        /// 分类编号
        /// </summary>
        public string Flbh { get; set; }
    }
}
