/*
 * Produces a stamped copy of a document image for the web application. AddWaterPic picks a stamp
 * picture by EYinZhangType, redraws the source onto a new bitmap, shrinks the stamp to a square
 * whose side comes from config.ini, and draws it centred horizontally near the bottom edge. The
 * result is saved under the site root. IsPixelFormatIndexed decides whether drawing goes through a
 * 32bpp ARGB copy, and IsTrue serves as the thumbnail abort callback. All paths go through
 * Server.MapPath, so a current HttpContext is required.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web;
/// <summary>
/// ImageHelper 的摘要说明
/// </summary>
public class ImageHelper
{
    /// <summary>
    /// 返回指定的 PixelFormat 数组
    /// 其中包含了所有的 PixelFormat.IndexedXXXX
    /// </summary>
    public static PixelFormat[] indexedPixelFormats =
    new PixelFormat[] {PixelFormat.Undefined, PixelFormat.Undefined, PixelFormat.Format16bppArgb1555,PixelFormat.Format1bppIndexed,PixelFormat.Format4bppIndexed,
                       PixelFormat.Format8bppIndexed };

    /// <summary>
    /// 判断指定的 PixelFormat 是否属于不能直接绘图的索引像素格式
    /// </summary>
    /// <param name="imgPixelFormat">要检测的像素格式</param>
    /// <returns>是否为索引像素格式</returns>
    public static bool IsPixelFormatIndexed(PixelFormat imgPixelFormat)
    {
        // A format counts as indexed only if it equals one of the entries in indexedPixelFormats.
        foreach (PixelFormat pf in indexedPixelFormats)
        {
            if (pf.Equals(imgPixelFormat))
            {
                return true;
            }
        }
        return false;
    }
    public static bool IsTrue()
    {
        // Passed to GetThumbnailImage as the required abort delegate.
        return true;
    }
    /// <summary>
    /// 生成带水印的图片文件，保存到指定地址
    /// </summary>
    /// <param name="picOld">原图片</param>
    /// <param name="ePicture">印章类型</param>
    /// <param name="imgName">生成的图片文件名</param>
    /// <param name="isyz">是否印章</param>
    /// <param name="folder">存放的文件夹，默认CopyFile</param>
    /// <returns>返回图片生成地址</returns>
    public string AddWaterPic(Image picOld, EYinZhangType ePicture, string imgName, bool isyz, string folder = null)
    {
        string strPicPath = "";
        string pictureFolder = "";
        // Each known stamp type sets both the stamp file and the default output folder. Any other
        // value leaves both as empty strings.
        switch (ePicture)
        {
            case EYinZhangType.shtx:
                strPicPath = System.Web.HttpContext.Current.Server.MapPath("~/YinZhangImg/fapiaozhang.png");
                pictureFolder = "CopyFile";
                break;
            case EYinZhangType.fp:
                strPicPath = System.Web.HttpContext.Current.Server.MapPath("~/YinZhangImg/fapiaozhang.png");
                pictureFolder = "CopyFile";
                break;
            case EYinZhangType.zjbg:
                strPicPath = System.Web.HttpContext.Current.Server.MapPath("~/YinZhangImg/zhijianbaogaozhang.png");
                pictureFolder = "CopyFile";
                break;
            case EYinZhangType.gz:
                strPicPath = System.Web.HttpContext.Current.Server.MapPath("~/YinZhangImg/gongzhang.png");
                pictureFolder = "CopyFile";
                break;
            default:
                break;
        }
        // A caller-supplied folder always overrides the folder chosen by the switch, including for
        // unlisted stamp types.
        pictureFolder = folder ?? pictureFolder;
        string webPath = System.Web.HttpContext.Current.Server.MapPath("~/");
        string physicalPath = System.IO.Path.Combine(webPath, pictureFolder);
        //物理路径
        if (!Directory.Exists(physicalPath))
        {
            Directory.CreateDirectory(physicalPath);
        }

        // An existing file with the same name is deleted first, so the later Save writes a fresh
        // file.
        string savePath = System.IO.Path.Combine(webPath, pictureFolder, imgName);

        //删除原文件
        if (System.IO.File.Exists(savePath))
        {
            System.IO.File.Delete(savePath);
        }

        // The stamp size is read from config.ini further down, once the page image has been
        // redrawn.
        Ini ini = new Ini(System.Web.HttpContext.Current.Server.MapPath("~/config.ini"));

        int _img_width = 829;
        int _img_height = 1169;
        // Invoice and shtx stamps keep the source size. Every other type is redrawn onto a fixed
        // 829 by 1169 canvas, stretching the original if needed.
        if (ePicture == EYinZhangType.fp || ePicture == EYinZhangType.shtx)
        {
            _img_width = picOld.Width;
            _img_height = picOld.Height;
        }
        //创建Bitmap对象
        Bitmap b = new Bitmap(_img_width, _img_height);

        //创建绘图图面
        Graphics g = Graphics.FromImage(b);

        //将原图用该图面输出
        g.DrawImage(picOld, 0, 0, _img_width, _img_height);
        // The canvas now holds only the redrawn page. The stamp is drawn onto it later with a new
        // Graphics.
        g.Dispose();

        //将水印输出在指定位置
        int _shuiyinwidth = int.Parse(ini.ReadValue("Setting", "imgwidth"));
        Image _shuiyin_img;
        using (Image _shuiyin_file = Image.FromFile(strPicPath))
        {
            // Width and height are both set to imgwidth, so a non-square stamp picture is squeezed
            // into a square.
            _shuiyin_img = _shuiyin_file.GetThumbnailImage(_shuiyinwidth, _shuiyinwidth, new Image.GetThumbnailImageAbort(IsTrue), System.IntPtr.Zero);
        }
        // When isyz is false, a blank 2 by 2 bitmap is drawn instead, so the saved file is just
        // the resized page.
        Image _yizhang_img = isyz ? _shuiyin_img : new Bitmap(2, 2);
        try
        {
            // Indexed formats cannot be drawn on directly. In that case the page is first copied
            // into a 32bpp ARGB bitmap and the stamp is drawn on the copy.
            if (IsPixelFormatIndexed(b.PixelFormat))
            {
                // 像素格式冲突，再创一个Bitmap副本，它的像素格式要比原始图像先进一些  
                Bitmap new_yz_image = new Bitmap(b.Width, b.Height, PixelFormat.Format32bppArgb);
                using (Graphics gg1 = Graphics.FromImage(new_yz_image))
                {
                    // 用原始图像初始化Graphics  
                    gg1.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    gg1.SmoothingMode = SmoothingMode.HighQuality;
                    gg1.CompositingQuality = CompositingQuality.HighQuality;
                    gg1.DrawImage(b, 0, 0);
                    gg1.Dispose();
                }

                using (Graphics gg2 = Graphics.FromImage(new_yz_image))
                {
                    // The stamp's left edge is half the page width minus half the stamp width, and
                    // its top is 500 pixels above the bottom. For example, with an 829 by 1169
                    // page and a 200 pixel stamp, x = 414 - 100 = 314 and y = 669.
                    gg2.DrawImage(_yizhang_img, new System.Drawing.Rectangle(b.Width / 2 - _yizhang_img.Width / 2, b.Height - 500, _yizhang_img.Width, _yizhang_img.Height), 0, 0,
                     _yizhang_img.Width,
                     _yizhang_img.Height, GraphicsUnit.Pixel);
                    gg2.Dispose();
                }
                new_yz_image.Save(savePath); new_yz_image.Dispose();
            }
            else
            {
                Graphics ggqsyz = Graphics.FromImage(b);
                ggqsyz.DrawImage(_yizhang_img, new System.Drawing.Rectangle(b.Width / 2 - _yizhang_img.Width / 2, b.Height - 500, _yizhang_img.Width, _yizhang_img.Height), 0, 0,
                 _yizhang_img.Width,
                 _yizhang_img.Height, GraphicsUnit.Pixel);
                ggqsyz.Dispose();
                b.Save(savePath);
            }
        }
        catch (Exception ex)
        {
            // On any drawing or saving error, the message is logged and an empty string is
            // returned in place of the path.
            Log.Debug("图片加载水印失败", ex.Message);
            return "";
        }
        finally
        {
            // The finally block runs whether or not saving succeeded, so the bitmaps are released
            // on both paths.
            b.Dispose();
            _shuiyin_img.Dispose();
            _yizhang_img.Dispose();
        }

        // Returns the physical file path, not a URL.
        return savePath;
    }
}
