/*
 * Make loads the source image, works out the output size and the source rectangle from the mode,
 * and draws that region scaled into a new bitmap. It saves the bitmap in the format given by the
 * source extension, not by the thumbnail path. The finally block disposes the source, the graphics
 * and the bitmap whether or not a step throws.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DalvaRix.Drawing
{
    /// <summary>
    /// 缩略图生成类
    /// </summary>
    public class ThumbnailMaker
    {
        /// <summary>
        /// 生成缩略图(会失真)
        /// </summary>
        /// <param name="originalImagePath">原图</param>
        /// <param name="thumbnailPath">缩略图</param>
        /// <param name="width">生成的图片宽</param>
        /// <param name="height">生成的图片高</param>
        /// <param name="mode">缩略图生成模式</param>
        /// <param name="smoothingMode">图片质量</param>
        /// <param name="interpolationMode">插补模式</param>
        public static void Make(String originalImagePath, String thumbnailPath, int width, int height, ThumbnailMode mode, SmoothingMode smoothingMode, InterpolationMode interpolationMode)
        {
            Image originalImage = null;
            Image thumbnailImage = null;
            Graphics g = null;
            try
            {
                originalImage = Image.FromFile(originalImagePath);
                // This takes the text after the last dot in lowercase; with no dot, LastIndexOf
                // returns -1 and the whole path is used.
                string fileextname = originalImagePath.Substring(originalImagePath.LastIndexOf('.') + 1).ToLower();
                // Commas around both sides make the test whole-token, so a partial extension such
                // as "pn" does not match inside "png".
                if (",jpg,gif,png,ico,bmp,".IndexOf("," + fileextname + ",") < 0)
                {
                    throw new ArgumentOutOfRangeException("originalImagePath", "原始图片的格式不能处理，只能处理后缀名为（jpg,gif,png,ico,bmp）的文件。");
                }

                //新生成结果图片
                int newWidth = width;
                int newHeight = height;

                int x = 0;
                int y = 0;
                int ow = originalImage.Width;
                int oh = originalImage.Height;


                //保持原图宽高比例     
                switch (mode)
                {
                    // Modes not listed keep both requested sizes and the full source, so the image
                    // is stretched. Here, multiplying before dividing keeps the precision: 800x600
                    // at width 200 gives 600*200/800 = 150.
                    case ThumbnailMode.SpecifiedWidth:
                        newHeight = originalImage.Height * width / originalImage.Width;
                        break;
                    case ThumbnailMode.SpecifiedHeight:
                        // For example, 800x600 at height 150 gives 800*150/600 = 200.
                        newWidth = originalImage.Width * height / originalImage.Height;
                        break;
                    case ThumbnailMode.SpecifiedWidthAndHeight:
                    case ThumbnailMode.Intercept://指定高宽裁减（不变形）               
                        // A source wider than the target keeps its full height and crops its width
                        // around the center: 800x600 to 100x100 gives ow = 600 and x = (800-600)/2
                        // = 100.
                        if ((double)originalImage.Width / originalImage.Height > (double)newWidth / newHeight)
                        {
                            oh = originalImage.Height;
                            ow = originalImage.Height * newWidth / newHeight;
                            y = 0;
                            x = (originalImage.Width - ow) / 2;
                        }
                        else
                        {
                            // A source that is taller keeps its full width and crops its height:
                            // 600x800 to 100x100 gives oh = 600 and y = 100. Using height here
                            // equals newHeight because these modes leave it unchanged.
                            ow = originalImage.Width;
                            oh = ow * height / newWidth;
                            x = 0;
                            y = (originalImage.Height - oh) / 2;
                        }
                        break;
                }             
               

                //新建一个画板
                thumbnailImage = new Bitmap(newWidth, newHeight);

                //新建一个画布
                g = System.Drawing.Graphics.FromImage(thumbnailImage);
                g.InterpolationMode = interpolationMode;
                g.SmoothingMode = smoothingMode;
                // The canvas starts transparent, so transparent areas of the source remain
                // transparent in formats that keep alpha.
                g.Clear(Color.Transparent);               
                //在指定位置并且按指定大小绘制原图片的指定部分
                g.DrawImage(originalImage, new Rectangle(0, 0, newWidth, newHeight), new Rectangle(x, y, ow, oh), GraphicsUnit.Pixel);
               
              
                
                // The output format comes from the source extension, so the thumbnail's own file
                // name does not change it.
                ImageFormat imgformat = ImageFormatUtility.GetImageFormat(fileextname);

                thumbnailImage.Save(thumbnailPath, imgformat);
            }
            finally
            {
                // These run even when the extension check throws after the image has loaded, so
                // the source file is still released.
                if (originalImage != null)
                {
                    originalImage.Dispose();
                }
                if (g != null)
                {
                    g.Dispose();
                }
                if (thumbnailImage != null)
                {
                    thumbnailImage.Dispose();
                }
            }
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImagePath">原图</param>
        /// <param name="thumNailPath">缩略图</param>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        /// <param name="mode">缩略图生成模式</param>
        public static void Make(string originalImagePath, string thumNailPath, int width, int height, ThumbnailMode mode)
        {
            // This overload uses the default smoothing and interpolation settings.
            Make(originalImagePath, thumNailPath, width, height, mode, SmoothingMode.Default, InterpolationMode.Default);
        }
    }
}
