    /*
     * Model pairing an integer Jsid with a string Dzyid, no logic.
     */
    namespace Models
    { 
	public class T_RoleAndUser
	{

		public T_RoleAndUser()
		{}
		#region Model
		public int Jsid { get; set; }
		public string Dzyid { get; set; }
		#endregion Model

	}
}
