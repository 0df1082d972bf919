/*
 * Compresses a Bitmap to JPEG at a chosen quality. GetEncoderInfo scans the installed GDI+
 * encoders for the "image/jpeg" codec. The stream overload of Compress wraps level in an
 * Encoder.Quality parameter and saves the bitmap through that codec. The file overload opens a
 * FileStream with FileMode.Create, which overwrites any existing file, and hands it to the stream
 * overload. No state is kept between calls.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

    internal class YaSuoImg
    {
        /// <summary>
        /// Returns null when no encoder matches the MIME type.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            // MimeType is compared with case-sensitive string equality, so "IMAGE/JPEG" would not
            // match; the first matching encoder is returned.
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// 将图片按指定质量压缩为JPG后保存
        /// </summary>
        /// <param name="srcBitmap">源图片</param>
        /// <param name="destStream">保存的目标流</param>
        /// <param name="level">图片质量：0-100，越大质量越好</param>
        public static void Compress(Bitmap srcBitmap, Stream destStream, long level)
        {
            ImageCodecInfo myImageCodecInfo;
            System.Drawing.Imaging.Encoder myEncoder;
            EncoderParameter myEncoderParameter;
            EncoderParameters myEncoderParameters;

            myImageCodecInfo = GetEncoderInfo("image/jpeg");
            myEncoder = System.Drawing.Imaging.Encoder.Quality;
            // Room for exactly one parameter, which is filled at index 0 with the quality setting.
            myEncoderParameters = new EncoderParameters(1);
            myEncoderParameter = new EncoderParameter(myEncoder, level);
            myEncoderParameters.Param[0] = myEncoderParameter;
            // The output is always JPEG, whatever the source format.
            srcBitmap.Save(destStream, myImageCodecInfo, myEncoderParameters);


        }

        public static void Compress(Bitmap srcBitMap, string destFile, long level)
        {
            // The stream is closed even when Compress throws.
            using (Stream s = new FileStream(destFile, FileMode.Create))
            {
                Compress(srcBitMap, s, level);
            }
        }
    }
