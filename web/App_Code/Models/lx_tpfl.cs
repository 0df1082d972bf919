/*
 * Plain pair of an integer flbh and a string flmc, with no behaviour.
 */
using System.Web;

namespace Models
{
    public class lx_tpfl
    {
        public int flbh { get; set; }
        public string flmc { get; set; }
    }
}
