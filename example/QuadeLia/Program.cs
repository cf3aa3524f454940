using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QuadeLia;

namespace QuadeLiaExample
{
    /// <summary>
    /// Draws a checkerboard, a colour and a half-transparent image on a panel, then saves the
    /// panel with Utils.SaveAsBitmap to the file the first argument names.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string fileName = args.Length > 0 ? args[0] : "quadelia.png";

            Panel panel = new Panel();
            panel.Size = new Size(240, 120);
            panel.Paint += Draw;

            bool saved = Utils.SaveAsBitmap(panel, fileName);
            Console.WriteLine("{0}: {1}", fileName, saved ? "saved" : "not saved");
            Environment.Exit(saved ? 0 : 1);
        }

        private static void Draw(object sender, PaintEventArgs e)
        {
            Utils.DrawTransparence(e.Graphics, ((Control)sender).ClientRectangle);
            Utils.DrawColor(e.Graphics, Color.RoyalBlue, new Rectangle(20, 20, 60, 80));

            // A red-to-green gradient, drawn at half alpha over the checkerboard.
            Bitmap image = new Bitmap(60, 80);
            using (Graphics g = Graphics.FromImage(image))
            using (Brush brush = new LinearGradientBrush(new Rectangle(0, 0, 60, 80), Color.Red, Color.Lime, 90f))
            {
                g.FillRectangle(brush, 0, 0, 60, 80);
            }
            Utils.DrawTransparentImage(e.Graphics, image, new Rectangle(140, 20, 60, 80), 0.5f, WrapMode.Tile);
            image.Dispose();
        }
    }
}
