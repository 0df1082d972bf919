/*
 * Holds one role row: its id, its name, nullable permission and active flags, and a Gnid string
 * that AddRole starts empty and UpdateRoleGnid sets.
 */
namespace Models
{
    public class T_JueSe
    {
        public int Jsid { get; set; }
        public string JsName { get; set; }
        public bool? IsPrint { get; set; }
        public bool? IsDelete { get; set; }
        public bool? IsImport { get; set; }
        public bool? IsUpload { get; set; }
        public bool? Beactive { get; set; }
        public string Gnid { get; set; }
    }
}
