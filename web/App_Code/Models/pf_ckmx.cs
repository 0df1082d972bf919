/*
 * A data record holding djbh, dj_sn, rq, spid, pihao, pihao2 and is_th, plus the nullable decimals
 * shl, hshj and hsje, which stay null when unset.
 */
namespace Models
{
    public class pf_ckmx
    {
        public string djbh { get; set; }

        public int dj_sn { get; set; }

        public string rq { get; set; }

        public string spid { get; set; }

        public string pihao { get; set; }

        public decimal? shl { get; set; }

        public decimal? hshj { get; set; }

        public decimal? hsje { get; set; }

        public string pihao2 { get; set; }

        public string is_th { get; set; }
    }
}
