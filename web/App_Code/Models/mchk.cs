/*
 * Plain data holder with six auto-implemented string properties and no validation, so each
 * property defaults to null.
 */
using System.Web;

namespace Models
{
    public class mchk
    {
        public string dwbh { get; set; }
        public string danwbh { get; set; }
        public string dwmch { get; set; }
        public string zjm { get; set; }
        public string is_sm { get; set; }
        public string is_smwc { get; set; }
    }
}
