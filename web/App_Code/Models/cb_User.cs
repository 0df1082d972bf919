    /*
     * Plain user model whose fields are all strings, with no validation or behavior; UserSelect
     * extends it with a type and Zjm.
     */
    namespace Models
    { 
	public class cb_User
	{

		public cb_User()
		{}
		#region Model
		public string orgid { get; set; }
		public string dzyid { get; set; }
		public string dzycode { get; set; }
		public string dzyname { get; set; }
		public string lgnname { get; set; }
		public string kl { get; set; }
		public string zjm { get; set; }
		public string sexid { get; set; }
		public string beactive { get; set; }
		#endregion Model

	}
}
