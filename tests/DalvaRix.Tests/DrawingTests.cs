/*
 * Tests the image helpers on small bitmaps drawn at run time into a temporary folder for each
 * test. The tests cover ThumbnailMaker's four sizing modes, WaterMarker placing an image at each
 * position or text at a given offset, the refusal of unhandled file extensions, and GIF output.
 * Draw builds and saves the input images, and Pixel reads single colors back from the results.
 * Every Bitmap is opened in a using block, so its file is released before the folder is deleted.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DalvaRix.Drawing;
using Xunit;

namespace DalvaRix.Tests
{
    public class DrawingTests : TempFolderTests
    {
        /// <summary>
        /// Paints a new width-by-height bitmap with the callback and saves it as GIF when the name
        /// ends in .gif, otherwise as PNG, then returns the path.
        /// </summary>
        private string Draw(string name, int width, int height, Action<Graphics> paint)
        {
            string path = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                paint(g);
                bitmap.Save(path, name.EndsWith(".gif") ? ImageFormat.Gif : ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Opens the saved image, reads the color at (x, y) and disposes the bitmap so the file is
        /// not held open.
        /// </summary>
        private static Color Pixel(string path, int x, int y)
        {
            using (var bitmap = new Bitmap(path))
            {
                return bitmap.GetPixel(x, y);
            }
        }

        [Fact]
        public void ThumbnailMaker_SizesEachMode()
        {
            // Three bands: green 0-49, red 50-149, blue 150-199.
            string source = Draw("source.png", 200, 100, g =>
            {
                g.Clear(Color.Red);
                g.FillRectangle(Brushes.Lime, 0, 0, 50, 100);
                g.FillRectangle(Brushes.Blue, 150, 0, 50, 100);
            });
            // Each entry holds the mode, the requested size and the expected size. From 200 by
            // 100, width 50 keeps the 2:1 ratio as 50 by 25, height 50 gives 100 by 50, and the
            // last two modes give exactly 40 by 40.
            var sizes = new[]
            {
                Tuple.Create(ThumbnailMode.SpecifiedWidth, new Size(50, 50), new Size(50, 25)),
                Tuple.Create(ThumbnailMode.SpecifiedHeight, new Size(50, 50), new Size(100, 50)),
                Tuple.Create(ThumbnailMode.SpecifiedWidthAndHeight, new Size(40, 40), new Size(40, 40)),
                Tuple.Create(ThumbnailMode.Intercept, new Size(40, 40), new Size(40, 40)),
            };
            foreach (var size in sizes)
            {
                string thumbnail = Path.Combine(folder, size.Item1 + ".png");
                ThumbnailMaker.Make(source, thumbnail, size.Item2.Width, size.Item2.Height, size.Item1);
                using (var image = Image.FromFile(thumbnail))
                {
                    Assert.Equal(size.Item3, image.Size);
                }
            }
            // Cut to the same shape, only the red middle square stays.
            Assert.Equal(Color.Red.ToArgb(), Pixel(Path.Combine(folder, "SpecifiedWidthAndHeight.png"), 2, 20).ToArgb());
            // Intercept must keep only the red middle, so its left edge shows no green band.
            Assert.Equal(Color.Red.ToArgb(), Pixel(Path.Combine(folder, "Intercept.png"), 2, 20).ToArgb());
            // Column 37 of 40 maps to about 92 in the 100-wide middle square, which is 142 in the
            // source, still red before the blue band begins at 150.
            Assert.Equal(Color.Red.ToArgb(), Pixel(Path.Combine(folder, "Intercept.png"), 37, 20).ToArgb());
        }

        [Fact]
        public void UnhandledExtensions_AreRefused()
        {
            string source = Draw("picture.png", 10, 10, g => g.Clear(Color.White));
            string text = Path.Combine(folder, "picture.txt");
            File.Copy(source, text);
            // A .txt path holding PNG data is still refused, so the extension decides, not the
            // content.
            Assert.Throws<ArgumentOutOfRangeException>(() => ThumbnailMaker.Make(text, Path.Combine(folder, "t.png"), 5, 5, ThumbnailMode.SpecifiedWidth));
            Assert.Throws<ArgumentOutOfRangeException>(() => WaterMarker.AddImage(text, source, Path.Combine(folder, "w.png"), WatermarkPosition.Center, 0, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => WaterMarker.AddWords(text, Path.Combine(folder, "w.png"), "x", Color.Black, new Font(FontFamily.GenericSansSerif, 8), 0, 0));
        }

        [Fact]
        public void WaterMarker_AddImage_AtEachPosition()
        {
            string source = Draw("base.png", 100, 80, g => g.Clear(Color.White));
            string mark = Draw("mark.png", 10, 10, g => g.Clear(Color.Red));
            // Expected top-left pixel of the 10 by 10 red mark on the 100 by 80 base. The right
            // and bottom positions are 100 - 10 = 90 and 80 - 10 = 70, and Center is (100 - 10) /
            // 2 = 45 and (80 - 10) / 2 = 35.
            var corners = new[]
            {
                Tuple.Create(WatermarkPosition.TopLeft, new Point(0, 0)),
                Tuple.Create(WatermarkPosition.TopRight, new Point(90, 0)),
                Tuple.Create(WatermarkPosition.BottomLeft, new Point(0, 70)),
                Tuple.Create(WatermarkPosition.BottomRight, new Point(90, 70)),
                Tuple.Create(WatermarkPosition.Center, new Point(45, 35)),
                Tuple.Create(WatermarkPosition.Custom, new Point(30, 10)),
            };
            foreach (var corner in corners)
            {
                string output = Path.Combine(folder, corner.Item1 + ".png");
                // Only Custom gets offsets: top is the y and left is the x, so the mark should
                // land at (30, 10).
                int top = corner.Item1 == WatermarkPosition.Custom ? 10 : 0;
                int left = corner.Item1 == WatermarkPosition.Custom ? 30 : 0;
                WaterMarker.AddImage(source, mark, output, corner.Item1, top, left);
                Point p = corner.Item2;
                Assert.Equal(Color.Red.ToArgb(), Pixel(output, p.X, p.Y).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), Pixel(output, p.X + 9, p.Y + 9).ToArgb());
                // The pixel just left of the mark, or just right of it when the mark touches the
                // left edge, must stay white, which pins the mark to exactly 10 pixels wide.
                Assert.Equal(Color.White.ToArgb(), Pixel(output, p.X == 0 ? 10 : p.X - 1, p.Y).ToArgb());
            }
            // (10, 30) is the point with x and y swapped, and it must stay white, so top and left
            // are not exchanged.
            Assert.Equal(Color.White.ToArgb(), Pixel(Path.Combine(folder, "Custom.png"), 10, 30).ToArgb());
        }

        [Fact]
        public void WaterMarker_AddWords_NearLeftAndTop()
        {
            string source = Draw("words.png", 120, 60, g => g.Clear(Color.White));
            string output = Path.Combine(folder, "words-out.png");
            // A font sized in pixels keeps the text height independent of screen resolution. Top 5
            // and left 60 should start the text near (60, 5).
            WaterMarker.AddWords(source, output, "WW", Color.Black, new Font(FontFamily.GenericSansSerif, 12, GraphicsUnit.Pixel), 5, 60);

            int inside = 0, outside = 0;
            using (var bitmap = new Bitmap(output))
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                        {
                            // Non-white pixels are counted in two groups: inside a 40 by 20 box
                            // starting at (60, 5), and anywhere else.
                            if (x >= 60 && x < 100 && y >= 5 && y < 25) inside++; else outside++;
                        }
                    }
                }
            }
            Assert.True(inside > 10, "pixels drawn near (60, 5): " + inside);
            // Every drawn pixel must fall inside that box.
            Assert.Equal(0, outside);
        }

        [Fact]
        public void WaterMarker_MarksAGif_AndLeavesTheFontToItsCaller()
        {
            string source = Draw("base.gif", 40, 20, g => g.Clear(Color.White));
            string mark = Draw("mark.png", 10, 10, g => g.Clear(Color.Red));
            // The caller's font is reused for two calls and disposed only here, so AddWords must
            // leave it usable.
            using (var font = new Font(FontFamily.GenericSansSerif, 12, GraphicsUnit.Pixel))
            {
                WaterMarker.AddWords(source, Path.Combine(folder, "words.gif"), "W", Color.Black, font, 0, 0);
                // The second call writes to the same output file as the first.
                WaterMarker.AddWords(source, Path.Combine(folder, "words.gif"), "W", Color.Black, font, 0, 0);
            }
            string output = Path.Combine(folder, "marked.gif");
            WaterMarker.AddImage(source, mark, output, WatermarkPosition.TopLeft, 0, 0);
            // The GIF's palette may shift the red a little.
            Color marked = Pixel(output, 5, 5);
            // Each channel is checked against a range instead of the exact red.
            Assert.True(marked.R > 200 && marked.G < 50 && marked.B < 50, "pixel at (5, 5): " + marked);
        }
    }
}
