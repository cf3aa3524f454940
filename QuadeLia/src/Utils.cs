/*
 * Static helpers for a Windows Forms app. They draw controls and images (control snapshots,
 * alpha-blended images, solid fills, checkerboard backgrounds), test whether a path lies under a
 * base and strip that base, and convert colors to and from comma-separated text. They also find
 * direct-child XML elements and validate identifiers. The methods do not depend on each other,
 * except that GetRelativeDirectory uses IsSubdirectory to guard its substring. Most rejected input
 * raises a plain Exception, while SaveAsBitmap returns false instead.
 */
using System;
using System.Globalization;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;

namespace QuadeLia
{

	public static class Utils
	{

		public static void LoadFromFromFile(string fileName)
		{
		}

		/*
		 *  Draws a graphics on a control and saves it as a bitmap       
		 */
		public static bool SaveAsBitmap(Control control, string fileName)
		{
			// Both are declared outside the try so that finally can dispose whatever was created
			// before a failure.
			Bitmap img = null;
			Graphics g = null;
			try
			{
				g = control.CreateGraphics();

				img = new Bitmap(control.Width, control.Height);

				// DrawToBitmap renders the control's own painting into img at full size, so the
				// file reflects its current appearance.
				control.DrawToBitmap(img, new Rectangle(0, 0, control.Width, control.Height));
		
				img.Save(fileName);

				img.Dispose();
				return true;
		
			}
			catch
			{
				// Any exception, such as a zero-sized control or an unwritable path, yields false
				// instead of propagating.
				return false;
			}
			finally
			{
				if (g != null) g.Dispose();
				if (img != null) img.Dispose();
			}
		}



		// A relative path: baseUri + sep + parameter = uri
		public static bool IsSubdirectory(string uri, string baseUri)
		{
			// Case-insensitive prefix test; the base must end the path, end with a separator or be followed by one.
			string rest = uri.ToUpper().StartsWith(baseUri.ToUpper()) ? uri.Substring(baseUri.Length) : null;
			// Example: uri "C:\Data\Sub\a.xml" with base "c:\data" leaves "\Sub\a.xml", which
			// starts with a separator, so the result is true; base "C:\Dat" leaves "a\Sub\a.xml",
			// so the result is false.
			return rest != null && (rest == "" || "/\\".IndexOf(rest[0]) >= 0 || baseUri.EndsWith("/") || baseUri.EndsWith("\\"));
		}


		/*
		 *  The full path should be under baseUri
		 *  "E:/work/conf/.../schemas/foobar.xml"
		 *  ==> "....../schemas/foobar.xml"
		 */
		public static string GetRelativeDirectory(string uri, string baseUri)
		{
			if (!IsSubdirectory(uri, baseUri))
			{
				throw new Exception("GetRelativeDirectory() error");
			}

			// The check above guarantees baseUri is a prefix, so this strips it; for example,
			// "E:/work" and "E:/work/schemas/a.xml" give "schemas/a.xml" once the separator is
			// dropped.
			uri = uri.Substring(baseUri.Length);

			if (uri.StartsWith(Path.DirectorySeparatorChar.ToString()) || uri.StartsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				uri = uri.Substring(1);
			}

			return uri;
		}

		public static string GetParentDirectory(string path)
		{
			// The primary separator is searched first, and the alternate only when none is found,
			// so the cut happens at the last primary separator even if an alternate one appears
			// later. A path with no separator is returned unchanged.
			int i = path.LastIndexOf(Path.DirectorySeparatorChar);

			if (i < 0)
			{
				i = path.LastIndexOf(Path.AltDirectorySeparatorChar);
			}

			if (i >= 0)
			{
				path = path.Substring(0, i);
			}

			return path;
		}



		internal static Color String2Color(string text)
		{
			// Accepts "R,G,B" or "A,R,G,B"; Convert.ToInt32 tolerates surrounding spaces, and
			// Color.FromArgb rejects components outside 0–255.
			string[] cs = text.Split(new char[] {','});
			Color c;
			
			if (cs.Length == 3)
			{
				c = Color.FromArgb(Convert.ToInt32(cs[0], CultureInfo.InvariantCulture), Convert.ToInt32(cs[1], CultureInfo.InvariantCulture), Convert.ToInt32(cs[2], CultureInfo.InvariantCulture));
			}
			else if (cs.Length == 4)
			{
				c = Color.FromArgb(Convert.ToInt32(cs[0], CultureInfo.InvariantCulture), Convert.ToInt32(cs[1], CultureInfo.InvariantCulture), Convert.ToInt32(cs[2], CultureInfo.InvariantCulture), Convert.ToInt32(cs[3], CultureInfo.InvariantCulture));
			}
			else
			{
				throw new Exception("Invalid color format!");
			}
			return c;
		}

		internal static string Color2String(Color c)
		{
			// Always writes four components in alpha-first order, matching the four-part form that
			// String2Color reads; for example, opaque red gives "255,255,0,0".
			StringBuilder sb = new StringBuilder(128);
			sb.Append(Convert.ToString(c.A, CultureInfo.InvariantCulture));
			sb.Append(',');
			sb.Append(Convert.ToString(c.R, CultureInfo.InvariantCulture));
			sb.Append(',');
			sb.Append(Convert.ToString(c.G, CultureInfo.InvariantCulture));
			sb.Append(',');
			sb.Append(Convert.ToString(c.B, CultureInfo.InvariantCulture));

			return sb.ToString();
		}


		/*
		 *  Draws a transparence image
		 */
		public static void DrawTransparentImage(Graphics g, Image image, Rectangle rect, float alpha, WrapMode wrapMode)
		{
			// An identity matrix except for the alpha diagonal, which scales each pixel's alpha:
			// 0.5 halves opacity and 1 leaves the image unchanged.
			float[][] colorMatrixElements = { 
				new float[] {1,  0,  0,  0, 0},        
				new float[] {0,  1,  0,  0, 0},        
				new float[] {0,  0,  1,  0, 0},        
				new float[] {0,  0,  0,  alpha, 0},        
				new float[] {0, 0, 0, 0, 1}
			};

			ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);

			ImageAttributes imageAttributes = new ImageAttributes();
			imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default,ColorAdjustType.Bitmap);
			imageAttributes.SetWrapMode(wrapMode);

			// The whole source image is stretched into rect, with the wrap mode governing edge
			// sampling.
			g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
			imageAttributes.Dispose();
		}



		/*
		 *  Draws a color
		 */

		public static void DrawColor(Graphics g, Color color, Rectangle rect)
		{
			using (SolidBrush brush = new SolidBrush(color))
			{
				g.FillRectangle(brush, rect);
			}
		}

		public static XmlElement[] GetOnlyChildElementsByTagName(XmlElement parent, string tag)
		{
			// Only direct children are matched, compared by LocalName so namespace prefixes are
			// ignored; if there are no matches, the result is an empty array.
			ArrayList list = new ArrayList();
			foreach (XmlNode node in parent.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement el = node as XmlElement;
					if (el.LocalName == tag)
					{
						list.Add(el);
					}
				}
			}

			return list.ToArray(typeof(XmlElement)) as XmlElement[];
		}

		public static void CheckValidID(string value) 
		{
			if  (value == null)
			{
				throw new Exception("ID can not be empty");
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				throw new Exception("ID can not be empty");
			}
			if (! Char.IsLetter(value[0]) && value[0] != '_')
			{
				throw new Exception("ID contains invalid leading character");
			}
			int i;
			// Requires at least one letter or digit somewhere, so "_" or "__" alone is rejected
			// even though it passes the leading-character check.
			bool atLeastOne = false;
			for (i = 0; i < value.Length; i++)
			{
				if (value[i] != '_' && Char.IsLetterOrDigit(value[i]))
				{
					atLeastOne = true;
					break;
				}
			}
			if (! atLeastOne)
			{
				throw new Exception("Leading character must be a letter or '_'");
			}
			
			// Every character must be an underscore or pass Char.IsLetterOrDigit, which accepts
			// Unicode letters and digits, not only ASCII.
			i = 0;
			while (i < value.Length)
			{
				if (value[i] != '_' && ! Char.IsLetterOrDigit(value[i]))
				{
					throw new Exception(String.Format("ID contains invalid character {0}", value[i]));
				}
				i ++;
			}
		}

		/*
		 * Draws transparence area
		 */
		public static void DrawTransparence(Graphics g, Rectangle bounds)
		{
			int x = 0; 
			int y = 0;
			// The square size is half the smaller dimension, clamped to the range 1–24; for
			// example, 100x30 bounds give 15, and 10x1 gives 1.
			int squareSize = Math.Max(1, Math.Min(24, Math.Min(bounds.Width, bounds.Height)/2));
			bool colorB = true;
			SolidBrush white = new SolidBrush(Color.White);
			SolidBrush lightGray = new SolidBrush(Color.LightGray);
			while (x < bounds.Width)
			{
				// Each column starts with the opposite color of the previous one, which produces
				// the checkerboard.
				bool colorA = colorB;
				y = 0;
				while (y < bounds.Height)
				{
					Brush b = white;
					if (! colorA)
					{
						b = lightGray;
					}
					// Squares in the last row and column are clipped so they stay inside bounds.
					g.FillRectangle(b, bounds.X + x, bounds.Y + y, Math.Min(squareSize, bounds.Width - x), Math.Min(squareSize, bounds.Height - y));
					
					colorA = ! colorA;
					y += squareSize;
				}
				colorB = ! colorB;
				x += squareSize;				
			}
			white.Dispose();
			lightGray.Dispose();
		}
	}
}
