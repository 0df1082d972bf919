/*
 * A plain record of four string fields, with no logic of its own.
 */
namespace Models
{
    public class hzfamx
    {
        public string hzcode { get; set; }

        public string hzflbh { get; set; }

        public string hzflchina { get; set; }

        public string beiz { get; set; }
    }
}
