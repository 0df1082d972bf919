<%@ WebHandler Language="C#" Class="ZiZhiHandler" %>

using System;
using System.Collections.Generic;
using System.Web;

/// <summary>
/// 资质分类管理（单位、商品、供应商、其他资料）：表单字段 type、zzType、zzbh、zzname、zzid
/// </summary>
public class ZiZhiHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        Dictionary<string, string> values = new SqlHelper().GetKeyValue(context, out msg);
        if (values != null)
        {
            EZiZhiType zzType = Choice<EZiZhiType>(values, "zzType");
            ZiZhiMangerData helper = new ZiZhiMangerData();
            try
            {
                switch (Choice<EPostZiZhiType>(values, "type"))
                {
                    case EPostZiZhiType.GetAllZiZhi:
                        data = helper.GetZiZhiType();
                        break;
                    case EPostZiZhiType.GetZiZhi:
                        data = helper.GetZiZhi(zzType);
                        break;
                    case EPostZiZhiType.AddZiZhi:
                        data = helper.AddZiZhi(zzType, Value(values, "zzbh"), Value(values, "zzname"), out msg);
                        break;
                    case EPostZiZhiType.UpdateZiZhi:
                        data = helper.UpdateZiZhi(zzType, Value(values, "zzname"), Value(values, "zzid"), out msg);
                        break;
                    case EPostZiZhiType.DelectZiZhi:
                        data = helper.DeleteZiZhi(zzType, Value(values, "zzid"), Value(values, "zzbh"), out msg);
                        break;
                    default:
                        msg = "unknown type";
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("资质管理", ex.Message);
                msg = ex.Message;
                data = null;
            }
        }
        // 方法返回 false 或 null 时为 Error
        HttpHelper.WriteResult(context, data is bool ? (bool)data : data != null, msg, data);
    }

    private static string Value(Dictionary<string, string> values, string key)
    {
        string value;
        return values.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>
    /// 枚举值（名称或数字）；缺少或无法识别时为 -1，即未知类型
    /// </summary>
    private static T Choice<T>(Dictionary<string, string> values, string key) where T : struct
    {
        T value;
        return Enum.TryParse(Value(values, key), true, out value) ? value : (T)(object)(-1);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
