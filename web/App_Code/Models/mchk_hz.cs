/*
 * Plain data model whose fields are all strings, including createtime and lastmodifytime, so any
 * date parsing, validation or defaulting has to happen wherever these values are read or written;
 * it has no behavior.
 */
namespace Models
{ 
	public class mchk_hz
	{

		public mchk_hz()
		{}
		#region Model
		public string yjbh { get; set; }
		public string danwbh { get; set; }
		public string dwmch { get; set; }
		public string zjm { get; set; }
		public string kemuhao { get; set; }
		public string ywy { get; set; }
		public string kehulb { get; set; }
		public string isjh { get; set; }
		public string isxs { get; set; }
		public string kehufl { get; set; }
		public string beactive { get; set; }
		public string is_sm { get; set; }
		public string is_smwc { get; set; }
		public string createtime { get; set; }
		public string lastmodifytime { get; set; }
		#endregion Model

	}
}
