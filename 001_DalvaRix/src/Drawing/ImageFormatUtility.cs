/*
 * This maps a lowercase file extension without its dot to the ImageFormat used when ThumbnailMaker
 * and WaterMarker save their output.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace DalvaRix.Drawing
{
    /// <summary>
    /// 根据后缀名返回ImageFormat
    /// </summary>
    internal class ImageFormatUtility
    {
        //根据扩展名得到图片格式
        internal static ImageFormat GetImageFormat(string extension)
        {
            ImageFormat imgformat;
            // The match is case-sensitive, and inputs such as "jpeg" or "JPG" fall to the JPEG
            // default.
            switch (extension)
            {
                case "jpg":
                    imgformat = ImageFormat.Jpeg;
                    break;
                case "gif":
                    imgformat = ImageFormat.Gif;
                    break;
                case "png": imgformat = ImageFormat.Png;
                    break;
                case "ico": imgformat = ImageFormat.Icon;
                    break;
                case "bmp": imgformat = ImageFormat.Bmp;
                    break;
                default: 
                    imgformat = ImageFormat.Jpeg;
                    break;
            }
            return imgformat;
        }
    }
}
