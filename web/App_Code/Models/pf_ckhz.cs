/*
 * Mirrors the outbound header table that ChangZT updates, with one property per column used by the
 * queries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.Web;

/// <summary>
///v_pf_ckhz 的摘要说明
/// </summary>
/// 
namespace Models
{
    public class pf_ckhz
    {
        public pf_ckhz()
        {
        }

        public string djbh { get; set; }
        public string djbs { get; set; }
        public string djlx { get; set; }
        public string rq { get; set; }
        public string dwbh { get; set; }
        public string bm { get; set; }
        public string ywy { get; set; }
        public decimal? hsje { get; set; }
        public string IsPrint { get; set; }
        public string beizhu { get; set; }
        /// <summary>
        /// ChangZT writes this column for a given djbh.
        /// </summary>
        public string iswc { get; set; }

    }
}
