/*
 * Pins the behaviour of the QuadeLia Utils helpers: saving a painted control to an image file,
 * comparing and trimming paths, drawing a transparency pattern, picking direct XML children,
 * validating IDs, and converting colours to and from text. Each test builds its own inputs, so
 * none depends on another. Only the bitmap test leaves a file on disk, and it removes that file in
 * a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using QuadeLia;
using Xunit;

namespace ECookBook.Tests
{
    public class QuadeLiaTests
    {
        [Fact]
        public void SaveAsBitmapWritesThePaintedControlAtItsSize()
        {
            Color color = Color.FromArgb(255, 200, 30, 60);
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            try
            {
                using (Panel panel = new Panel())
                {
                    panel.Size = new Size(40, 30);
                    // The panel is never put on a form or shown, so the test needs SaveAsBitmap to
                    // render it through this Paint handler; the filled colour must reach the
                    // centre pixel (20, 15) of the file.
                    panel.Paint += (sender, e) => Utils.DrawColor(e.Graphics, color, panel.ClientRectangle);

                    Assert.True(Utils.SaveAsBitmap(panel, fileName));
                }

                // The file is read only after the panel is disposed; the using also releases the
                // lock GDI+ holds on the file, which the delete in finally needs.
                using (Bitmap saved = new Bitmap(fileName))
                {
                    Assert.Equal(40, saved.Width);
                    Assert.Equal(30, saved.Height);
                    Assert.Equal(color.ToArgb(), saved.GetPixel(20, 15).ToArgb());
                }
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void SaveAsBitmapReturnsFalseWhenTheDirectoryIsMissing()
        {
            // The GUID folder is never created, so the write must fail, and the test expects false
            // rather than an exception.
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "control.png");
            using (Panel panel = new Panel())
            {
                panel.Size = new Size(40, 30);

                Assert.False(Utils.SaveAsBitmap(panel, fileName));
            }
        }

        [Fact]
        public void IsSubdirectoryIgnoresCaseAndRejectsAnotherTree()
        {
            Assert.True(Utils.IsSubdirectory("E:/Work/conf/a.xml", "e:/work"));
            Assert.False(Utils.IsSubdirectory("E:/other/a.xml", "E:/work"));
            // '/srv/conference' begins with the characters '/srv/conf' yet is another folder, so a
            // plain prefix test is not enough: the base must end at a separator.
            Assert.False(Utils.IsSubdirectory("/srv/conference/a.xml", "/srv/conf"));
            // Backslashes, and a trailing separator on the base, must give the same answer as
            // forward slashes.
            Assert.True(Utils.IsSubdirectory(@"E:\work\conf", @"E:\work"));
            Assert.True(Utils.IsSubdirectory("E:/work/conf", "E:/work/"));
        }

        [Fact]
        public void DrawTransparencePaintsOnlyInsideBoundsOffTheOrigin()
        {
            using (Bitmap bitmap = new Bitmap(120, 80))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Red);
                    // The rectangle covers x 50 to 99 and y 10 to 69. The pattern must start white
                    // at its own corner (50, 10) and reach (99, 69), while the pixels just past
                    // each edge (x 49 and 100, y 9 and 70) stay red.
                    Utils.DrawTransparence(g, new Rectangle(50, 10, 50, 60));
                }

                int red = Color.Red.ToArgb();
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(50, 10).ToArgb());
                Assert.NotEqual(red, bitmap.GetPixel(99, 69).ToArgb());
                foreach (Point outside in new[] { new Point(49, 20), new Point(100, 20), new Point(60, 9), new Point(60, 70) })
                {
                    Assert.Equal(red, bitmap.GetPixel(outside.X, outside.Y).ToArgb());
                }
            }
        }

        [Fact]
        public void GetRelativeDirectoryDropsTheBaseAndOneSeparator()
        {
            // 'E:/work/conf/a.xml' minus 'E:/work' leaves '/conf/a.xml', and the leading separator
            // is dropped as well.
            Assert.Equal("conf/a.xml", Utils.GetRelativeDirectory("E:/work/conf/a.xml", "E:/work"));
        }

        [Fact]
        public void GetRelativeDirectoryThrowsForAPathOutsideTheBase()
        {
            // Assert.Throws matches the exact type, so the helper must throw System.Exception
            // itself, not a subclass.
            Assert.Throws<Exception>(() => Utils.GetRelativeDirectory("E:/other/a.xml", "E:/work"));
        }

        [Fact]
        public void GetParentDirectoryCutsAtTheLastSeparatorAndKeepsAPathWithoutOne()
        {
            Assert.Equal("conf/schemas", Utils.GetParentDirectory("conf/schemas/foobar.xml"));
            // With no separator the input comes back unchanged, not as an empty string.
            Assert.Equal("foobar.xml", Utils.GetParentDirectory("foobar.xml"));
        }

        [Fact]
        public void GetOnlyChildElementsByTagNameSkipsGrandchildren()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<root><item id='1'/><group><item id='nested'/></group><other/><item id='2'/></root>");

            // The item under group is a grandchild and must be skipped; the direct items come back
            // in document order, ids 1 then 2.
            XmlElement[] items = Utils.GetOnlyChildElementsByTagName(doc.DocumentElement, "item");

            Assert.Equal(new[] { "1", "2" }, Array.ConvertAll(items, el => el.GetAttribute("id")));
        }

        /// <summary>
        /// The messages are compared word for word, so rewording them breaks these rows. Null and
        /// blanks share one message; '___' gets its own leading-character message, while '_-a'
        /// fails on the '-'.
        /// </summary>
        [Theory]
        [InlineData(null, "ID can not be empty")]
        [InlineData("   ", "ID can not be empty")]
        [InlineData("1abc", "ID contains invalid leading character")]
        [InlineData("___", "Leading character must be a letter or '_'")]
        [InlineData("ab-c", "ID contains invalid character -")]
        [InlineData("_-a", "ID contains invalid character -")]
        public void CheckValidIDRejectsEachKindOfBadID(string id, string message)
        {
            Exception e = Assert.Throws<Exception>(() => Utils.CheckValidID(id));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void CheckValidIDAcceptsLettersDigitsAndUnderscoresAroundSpaces()
        {
            // Passes only if no exception is thrown, so the spaces around the ID are accepted.
            Utils.CheckValidID(" _order_2 ");
        }

        [Fact]
        public void ColourTextRoundTripsAsARGBAndReadsRGBAtFullAlpha()
        {
            Color colour = Color.FromArgb(128, 255, 10, 0);
            // The text form is 'A,R,G,B'. Three parts read as RGB at alpha 255, and two parts
            // throw with the message shown.
            Assert.Equal("128,255,10,0", Utils.Color2String(colour));
            Assert.Equal(colour.ToArgb(), Utils.String2Color(Utils.Color2String(colour)).ToArgb());
            Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), Utils.String2Color("1,2,3").ToArgb());
            Assert.Equal("Invalid color format!", Assert.Throws<Exception>(() => Utils.String2Color("1,2")).Message);
        }
    }
}
