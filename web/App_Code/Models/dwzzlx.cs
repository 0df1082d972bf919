namespace Models
{
    /// <summary>
    /// Unit (customer/supplier) qualification category; same shape as spzzlx.
    /// </summary>
    public class dwzzlx
    {
        public string zzid { get; set; }
        public string zzbh { get; set; }
        public string zzname { get; set; }
    }
}
