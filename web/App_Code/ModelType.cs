/// <summary>
/// Enumerations of named integer codes with no behavior. Where a member has an explicit number,
/// that number, not its place in the list, sets its value. Members with no number count up by one
/// from the member before them.
/// </summary>
public enum ERoleType
{
    GetRoles = 0,
    AddRole = 1,
    UpdateRole = 2,
    DeleteRole = 3,
    GetUserByRole = 4,
    GetUserNoRole = 5,
    AddUserToRole = 6,
    DeleteUserWithRole = 7,
    UpdateRoleGn = 8,
}
public enum EUserType
{
    GetAllUser = 0,
    AddUser = 1,
    UpdateUser = 2,
    DeleteUser = 3,
}
public enum Etype
{
    GetPiHao = 0,
    PiHaoDan = 1,
    PiHaoJianSuo = 2,
    PiHaoMX = 3,
    PiHaoImgFirst = 4,
    PiHaoImgNorP = 5,
    PihaoImgDel = 6,
    PihaoImgImport = 7,
    PihaoImgUpLoad = 8,
    PihaoImgPrint = 9,
    UpdateMx = 10,
    UpdateHz = 11,
    ZjbgHis = 12,
    FpHis = 13,
    ShtxHis = 14,
    DwsyHis = 15,
    SpsyHis = 16,
}
public enum EAutoType
{
    GetHZ = 0,
    GetImg = 1,
    ChangeZT = 2
}
public enum ETiQuPiHaoType
{
    GetOrder = 0,
    GetOrderMX = 1,
    GetTypeHZ = 2,
    GetPic = 3,
    ImportPic = 4,
    PrintPic = 5,
}
/// <summary>
/// ETiQuType has the same names and values as the first five members of ETiQuPiHaoType, which adds
/// PrintPic at 5.
/// </summary>
public enum ETiQuType
{
    GetOrder = 0,
    GetOrderMX = 1,
    GetTypeHZ = 2,
    GetPic = 3,
    ImportPic = 4
}
/// <summary>
/// No member has the value 1, so ChangePwd is 2 and casting 1 to ELogin gives an unnamed value.
/// </summary>
public enum ELogin
{
    Login = 0,
    ChangePwd = 2
}
public enum EGetPicType
{
    GetOrderMX = 0,
    GetPictureHZ = 1,
    ImportPic = 2,
    GetPicture = 3,
    GetOrderDjbh = 4, 
    GetMessage = 5,
    GetOrderMxCount=6,
}
public enum EDanWei
{
    GetCustomerType = 0,
    GetCustomer = 1,    
    /// <summary>
    /// From here on the values count on from GetCustomer: GetZZType is 2 and GetCustomerByZjm is 7,
    /// so inserting a member shifts every later value.
    /// </summary>
    GetZZType,
    GetPic,
    ImportPic,
    UpLoadPic,
    DelPic,
    GetCustomerByZjm,
}

public enum EZiZhiType
{
    Goods = 0,
    DanWei = 1,    
    GongYingShang = 2, 
    OtherFile = 3, 
}

public enum EFilesType
{
    GetFlies = 0,
    /// <summary>
    /// DeleteFile is 1 and GetFileType is 2, counting on from GetFlies at 0.
    /// </summary>
    DeleteFile,
    GetFileType,   
}
public enum EYinZhangType
{
    zjbg = 0,   
    fp = 1,    
    shtx = 2,  
    gz = 3,  
}
public enum EPictureType
{
    zjbg = 0,
    fp = 1,
    shtx = 2,
    gz=3,
}
public enum EPicType
{
    ZhengJian = 0,
    SuiHuoTongXing = 1,
    FaPiao = 2,
}
public enum EPostZiZhiType
{
    GetAllZiZhi =0,
    GetZiZhi = 1,
    AddZiZhi = 2,
    UpdateZiZhi = 3,
    DelectZiZhi = 4,
}
public enum EInvoiceType
{
    GetOrder = 0, //单独查询
    GetOrderMX = 1, //单独查询
    GetTypeHZ = 2, //单独查询
    GetPic = 3,//获取图片
    ImportPic = 4, //导入图片
    DelPic = 5,//删除图片 
    GetMxByZjm = 6, //根据证件码  查询 明细
    GetFaPiaoHao = 7, //查询 明细中是否有匹配到的发票号
}
public enum EGoodsType
{
    GetGoodsType = 0,
    /// <summary>
    /// Only GetGoodsType is explicit, so the rest count on from it and DelPic ends up at 6.
    /// </summary>
    GetGoodsByType,  
    GetGoodsByZjm,
    GetZiZhiHuiZhong,
    GetPrintPic,
    ImportPic,
    DelPic,
   
}
public enum EResultCode
{
    Success = 0,
    Error = 1,
}


public enum EReturnCode
{
    Pass = 0,
    Error = 1,
    /// <summary>
    /// NetError is set to 4001 rather than following Error at 1.
    /// </summary>
    NetError = 4001,
}

public enum EImgType
{
    /// <summary>
    /// With no explicit values, zjbg, fp and shtx are 0, 1 and 2, the same numbers these names have
    /// in EPictureType and EYinZhangType.
    /// </summary>
    zjbg,
    fp,
    shtx,
}
