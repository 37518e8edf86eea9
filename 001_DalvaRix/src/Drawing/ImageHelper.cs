using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DalvaRix.Drawing
{
    /// <summary>
    /// 缩略图模式
    /// </summary>
    public enum ThumbnailMode
    {
        /// <summary>
        /// 指定宽度，高度按原始图片等比由系统计算
        /// </summary>
        SpecifiedWidth,
        /// <summary>
        /// 指定高度，宽度按原始图片等比由系统计算
        /// </summary>
        SpecifiedHeight,
        /// <summary>
        /// 指定宽度和高度，如果发现原始图片宽高比不一致时将会截掉部分，以保证缩略图不会变形
        /// </summary>
        SpecifiedWidthAndHeight,
        /// <summary>
        /// 截取原始图片指定区域，并进行等比缩放
        /// 如果指定宽高超出原始图片，则用白色填充
        /// </summary>
        Intercept
    }

    /// <summary>
    /// 水印位置
    /// </summary>
    public enum WatermarkPosition
    {
        /// <summary>
        /// 左上角
        /// </summary>
        [Description("左上角")]
        TopLeft,
        /// <summary>
        /// 右上角
        /// </summary>
        [Description("右上角")]
        TopRight,
        /// <summary>
        /// 左下角
        /// </summary>
        [Description("左下角")]
        BottomLeft,
        /// <summary>
        /// 右下角
        /// </summary>
        [Description("右下角")]
        BottomRight,
        /// <summary>
        /// 中间
        /// </summary>
        [Description("中间")]
        Center,
        /// <summary>
        /// 自定义
        /// </summary>
        [Description("自定义")]
        Custom
    }
}
