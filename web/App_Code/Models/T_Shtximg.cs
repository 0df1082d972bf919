/*
 * A data record extending BaseImg with text fields and an integer dj_sn. PictureCount groups these
 * records as its SuiHuo lists.
 */
namespace Models
{
    public class T_Shtximg : BaseImg
    {
        public string djbh { get; set; }

        public int dj_sn { get; set; }

        public string spid { get; set; }

        public string pihao { get; set; }

        public string rq { get; set; }

        public string ontime { get; set; }

        public string wzjl { get; set; }
        public string phurl { get; set; }
        public string flbh { get; set; }
    }
}
