/*
 * AddWords and AddImage load a source image, draw text or a second image onto it, and save the
 * result to a new path in the format given by the source extension. Both first pass the source
 * through ToTrueColor, because Graphics.FromImage cannot draw on indexed-palette images. AddImage
 * works out the watermark's corner with CalculateCoord before it draws. Each method disposes what
 * it created in a finally block, even when the extension check throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DalvaRix.Drawing
{
    /// <summary>
    /// 提供添加水印的方法，支持添加文字水印和图片水印
    /// 支持带有透明的图片加水印
    /// </summary>
    public class WaterMarker
    {
        #region 文字水印

        /// <summary>
        /// 给图片添加文字水印
        /// </summary>
        /// <param name="sourcePath">要添加水印的原始图片路径</param>
        /// <param name="outputPath">处理后存放图片的路径</param>
        /// <param name="words">水印字符串</param>
        /// <param name="color">字符串颜色</param>
        /// <param name="font">字符串要显示的字体</param>
        /// <param name="top">顶部坐标</param>
        /// <param name="left">左对齐</param>
        public static void AddWords(string sourcePath, string outputPath, string words, Color color, Font font, int top, int left)
        {
            Image image = null;
            Graphics g = null;
            Brush brush = null;
            try
            {
                // Replacing an indexed image with a true-color copy must happen before
                // Graphics.FromImage, which throws for indexed pixel formats.
                image = ToTrueColor(Image.FromFile(sourcePath));

                string fileextname = sourcePath.Substring(sourcePath.LastIndexOf('.') + 1).ToLower();
                if (",jpg,gif,png,ico,bmp,".IndexOf("," + fileextname + ",") < 0)
                {
                    throw new ArgumentOutOfRangeException("sourcePath", "原始图片的格式不能处理，只能处理后缀名为（jpg,gif,png,ico,bmp）的文件。");
                }

                //画笔
                g = System.Drawing.Graphics.FromImage(image);
                g.DrawImage(image, 0, 0, image.Width, image.Height);

                //文字颜色
                brush = new SolidBrush(color);

                // The text's top-left corner lands at (left, top); the font is not disposed here,
                // so it stays owned by the caller.
                g.DrawString(words, font, brush, left, top);

                ImageFormat imgformat = ImageFormatUtility.GetImageFormat(fileextname);

                // The format comes from the source extension, not from the output path.
                image.Save(outputPath, imgformat);
            }
            finally
            {
                // The brush and graphics are disposed before the image they draw on.
                if (brush != null)
                {
                    brush.Dispose();
                }
                if (g != null)
                {
                    g.Dispose();
                }
                if (image != null)
                {
                    image.Dispose();
                }
            }
        }

        /// <summary>
        /// 索引色图片（如GIF）不能创建画笔，换成真彩色的副本
        /// </summary>
        private static Image ToTrueColor(Image image)
        {
            // Indexed is a flag bit, so this one test covers every palette format; other images
            // are returned as the same instance.
            if ((image.PixelFormat & PixelFormat.Indexed) == 0)
            {
                return image;
            }
            // The copy is made as a new Bitmap and the original is disposed, so the caller only
            // has to dispose the returned image. Disposing the original also frees the file that
            // Image.FromFile had open.
            using (image)
            {
                return new Bitmap(image);
            }
        }
        #endregion

        #region 带图片水印
        /// <summary>
        /// 给图片添加图片水印
        /// </summary>
        /// <param name="sourcePath">要添加水印的原始图片的路径</param>
        /// <param name="watermarkPath">（水印）图片路径</param>
        /// <param name="outputPath">处理后存放图片的路径</param>
        /// <param name="position">水印位置</param>
        /// <param name="top">对齐的上位置</param>      
        /// <param name="left">对齐的左位置</param>  
        public static void AddImage(string sourcePath, string watermarkPath, string outputPath, WatermarkPosition position, int top, int left)
        {
            Image image = null;
            Graphics g = null;
            Image watermark = null;
            try
            {
                image = ToTrueColor(Image.FromFile(sourcePath));

                string fileextname = sourcePath.Substring(sourcePath.LastIndexOf('.') + 1).ToLower();
                if (",jpg,gif,png,ico,bmp,".IndexOf("," + fileextname + ",") < 0)
                {
                    throw new ArgumentOutOfRangeException("sourcePath", "原始图片的格式不能处理，只能处理后缀名为（jpg,gif,png,ico,bmp）的文件。");
                }


                //画笔
                g = System.Drawing.Graphics.FromImage(image);

                //图片
                watermark = Image.FromFile(watermarkPath);

                //判断水印图片坐标       
                int x = left;
                int y = top;
                // CalculateCoord may overwrite x and y through ref, depending on the position.
                CalculateCoord(image.Width, image.Height, watermark.Width, watermark.Height, position, ref x, ref y);
              
                // The watermark is drawn at its natural size without scaling, and any part that
                // falls outside the source is clipped.
                g.DrawImage(watermark, new Rectangle(x, y, watermark.Width, watermark.Height), 0, 0, watermark.Width, watermark.Height, GraphicsUnit.Pixel);


                ImageFormat imgformat = ImageFormatUtility.GetImageFormat(fileextname);

                image.Save(outputPath, imgformat);
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                }
                if (watermark != null)
                {
                    watermark.Dispose();
                }
                if (image != null)
                {
                    image.Dispose();
                }
            }
        }


        /// <summary>
        /// 计算位置坐标
        /// </summary>
        /// <param name="parentWidth">原始图片宽</param>
        /// <param name="parentHeight">原始图片高</param>
        /// <param name="childWidth">水印图片宽</param>
        /// <param name="childHeight">水印图片高</param>
        /// <param name="position">位置</param>      
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        private static void CalculateCoord(int parentWidth, int parentHeight, int childWidth, int childHeight, WatermarkPosition position, ref int x, ref int y)
        {
            // For an 800x600 source and a 100x50 watermark, BottomRight gives (700, 550) and
            // Center gives (350, 275). A watermark wider than the source gives a negative x, so
            // its left edge starts off the canvas.
            switch (position)
            {
                // TopLeft, Custom and any unlisted value keep the caller's left and top as they
                // were passed in.
                case WatermarkPosition.TopLeft:
                case WatermarkPosition.Custom:
                    break;
                case WatermarkPosition.TopRight:
                    x = parentWidth - childWidth;
                    y = 0;
                    break;
                case WatermarkPosition.BottomLeft:
                    x = 0;
                    y = parentHeight - childHeight;
                    break;
                case WatermarkPosition.BottomRight:
                    x = parentWidth - childWidth;
                    y = parentHeight - childHeight;
                    break;
                case WatermarkPosition.Center:
                    x = (parentWidth - childWidth) / 2;
                    y = (parentHeight - childHeight) / 2;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
