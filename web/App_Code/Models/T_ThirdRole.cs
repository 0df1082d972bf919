/*
 * Holds a user name, password and Dwbh together, with no behaviour of its own.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.Web;

/// <summary>
///t_ThirdRole 的摘要说明
/// </summary>
namespace Models
{
    public class T_ThirdRole
    {
        public T_ThirdRole()
        {
        }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Dwbh { get; set; }

    }
}
