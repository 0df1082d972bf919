/*
 * Bag of settable properties, nearly all strings, plus one Etype value and the integer is_sc. It
 * has no logic, and the explicit parameterless constructor does nothing.
 */
using System.Web;

public class PiHaoSelect
{
    public PiHaoSelect() { }
    public Etype type { get; set; } 
    public string djbh { get; set; }
    public string zjm { get; set; }
    public string startTime { get; set; }
    public string endTime { get; set; }
    public string pihao { get; set; }
    public string spid { get; set; }
    public string spph { get; set; }
    /// <summary>
    /// page is kept as a string, so any numeric parsing is left to the code that reads it.
    /// </summary>
    public string page { get; set; }
    public string phurl { get; set; }
    public string wzlj { get; set; }
    public string isYZ { get; set; }
    public string oldurl { get; set; }

    public string rq { get; set; }
    public string ontime { get; set; }
    public string issmwc { get; set; }
    public string isUplod { get; set; }
    public int is_sc { get; set; }
}
