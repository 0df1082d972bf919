namespace Models
{
    /// <summary>
    /// Row of the goods qualification category table; zzid is a GUID string set on insert, zzbh
    /// must be unique per table.
    /// </summary>
    public class spzzlx
    {
        /// <summary>
        /// 资质ID
        /// </summary>
        public string zzid { get; set; }
        /// <summary>
        /// 资质编号
        /// </summary>
        public string zzbh { get; set; }
        /// <summary>
        /// 资质名称
        /// </summary>
        public string zzname { get; set; }
    }
}
