namespace Models
{
    /// <summary>
    /// Goods stock by batch: pihao, the batch as printed (pihao2), supplier, date, quantity, location.
    /// </summary>
    public class sphwph
    {
        public string spid { get; set; }
        public string pihao { get; set; }
        public string pihao2 { get; set; }
        public string refdwbh { get; set; }
        public string rq { get; set; }
        public decimal? shl { get; set; }
        public string hw { get; set; }
    }
}
