/*
 * Stamps an image through ImageHelper, using the same numeric picture type as the stamp type and
 * as the index of the output folder.
 */
using System.Drawing;

/// <summary>
/// 按图片类型盖章，盖章后的图片存放到该类型的文件夹（调用者返回的地址指向这里）
/// </summary>
public class YinZhangHelper
{
    /// <summary>
    /// The order must follow EPictureType's values.
    /// </summary>
    private static readonly string[] folders = { "zjbgPic", "fpPic", "shtxPic", "syPic" };

    public string AddWaterPic(Image picOld, EPictureType ePicture, string imgName, bool isyz)
    {
        return new ImageHelper().AddWaterPic(picOld, (EYinZhangType)ePicture, imgName, isyz, folders[(int)ePicture]);
    }
}
