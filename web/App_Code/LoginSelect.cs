/// <summary>
/// Holds login request fields; Type, an ELogin value, selects the action.
/// </summary>
public class LoginSelect
{
    public ELogin Type { get; set; }
    public string lgname { get; set; }
    public string pwd { get; set; }
    public string newPwd { get; set; }
    public string dzyid { get; set; }
}
