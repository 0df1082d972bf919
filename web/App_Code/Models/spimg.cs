/*
 * Image record model deriving from BaseImg, adding string fields such as spid, bhurl, rq, tplx and
 * wzlj.
 */
namespace Models
{ 
	public class spimg:BaseImg
	{

		public spimg()
		{}
		#region Model
		public string spid { get; set; }
		public string bhurl { get; set; }
		public string rq { get; set; }
		public string ontime { get; set; }
		public string tplx { get; set; }
		public string oldurl { get; set; }
		public string wzlj { get; set; }
		#endregion Model

	}
}
