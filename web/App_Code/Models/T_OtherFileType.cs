/*
 * A plain record of three string fields: zzid, zzbh and zzname.
 */
namespace Models
{
    public class T_OtherFileType
    {
        public string zzid { get; set; }

        public string zzbh { get; set; }

        public string zzname { get; set; }
    }
}
