/*
 * Holds one product record as plain settable properties with no logic or validation, so any value,
 * null included, is kept exactly as assigned.
 */
namespace Models
{
    public class spkfk
    {
        /// <summary>
        /// Product master record; every field, dates included, is held as a string.
        /// </summary>
        public string spid { get; set; }

        public string spbh { get; set; }

        public string spmch { get; set; }

        public string zjm { get; set; }

        /// <summary>
        /// Kept as a string rather than a bool, so any text is stored as given.
        /// </summary>
        public string beactive { get; set; }

        public string dw { get; set; }

        public string shpchd { get; set; }

        public string shpgg { get; set; }

        public string shengccj { get; set; }

        public string pizhwh { get; set; }

        public string dwbh { get; set; }

        public string ypfl { get; set; }

        public string is_sm { get; set; }

        public string is_smwc { get; set; }

        public string createtime { get; set; }

        public string lastmodifytime { get; set; }
    }
}
