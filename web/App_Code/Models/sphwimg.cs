/*
 * A data record extending BaseImg with string fields only. PictureCount groups these records as
 * its Zjbg lists.
 */
namespace Models
{
    public class sphwimg : BaseImg
    {
        public string rq { get; set; }

        public string spph { get; set; }
        public string phurl { get; set; }
        public string ontime { get; set; }
        public string spid { get; set; }
        public string oldurl { get; set; }
        public string wzlj { get; set; }
    }
}
