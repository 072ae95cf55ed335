/*
 * Supplies the installer's images as blank in-memory bitmaps and a blank icon, and builds a new
 * object on every property read. Bitmaps come from Blank as 32-bit ARGB images. BlankIcon writes
 * the icon byte by byte in the .ico layout and loads it back through Icon's stream constructor. A
 * caller that reads a property twice gets two separate images.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Alvovio.Installation.Properties
{
    /// <summary>
    /// The installer's images and icon. These are blank placeholders of the sizes the windows use
    /// (branding can replace them through SimSkin.dll).
    /// </summary>
    internal static class Resources
    {
        internal static Icon AICM
        {
            get { return BlankIcon(32); }
        }

        internal static Bitmap symlogo
        {
            get { return Blank(150, 40); }
        }

        internal static Bitmap InstallIcon
        {
            get { return Blank(48, 48); }
        }

        internal static Bitmap CDPart
        {
            get { return Blank(128, 128); }
        }

        internal static Bitmap BILLBOARD_1
        {
            get { return Blank(520, 300); }
        }

        internal static Bitmap BrarezaProduct24
        {
            get { return Blank(24, 24); }
        }

        internal static Bitmap Information_16
        {
            get { return Blank(16, 16); }
        }

        internal static Bitmap info16
        {
            get { return Blank(16, 16); }
        }

        internal static Bitmap info24
        {
            get { return Blank(24, 24); }
        }

        internal static Bitmap warning16
        {
            get { return Blank(16, 16); }
        }

        internal static Bitmap warning24
        {
            get { return Blank(24, 24); }
        }

        internal static Bitmap warning32
        {
            get { return Blank(32, 32); }
        }

        internal static Bitmap critical16
        {
            get { return Blank(16, 16); }
        }

        internal static Bitmap critical24
        {
            get { return Blank(24, 24); }
        }

        internal static Bitmap critical32
        {
            get { return Blank(32, 32); }
        }

        internal static Bitmap ok24
        {
            get { return Blank(24, 24); }
        }

        internal static Bitmap partialcheck
        {
            get { return Blank(13, 13); }
        }

        internal static Bitmap Task_42e
        {
            get { return Blank(42, 42); }
        }

        internal static Bitmap Task_42w
        {
            get { return Blank(42, 42); }
        }

        /// <summary>
        /// Format32bppArgb keeps an alpha channel, so these images can be transparent.
        /// </summary>
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height, PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// A transparent square icon: one 32-bit image in the .ico format with an empty mask.
        /// </summary>
        private static Icon BlankIcon(int size)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Four bytes per pixel, so size 32 gives 32*32*4 = 4096 bytes.
            int pixelBytes = size * size * 4;
            // Each mask row holds one bit per pixel, padded to 32-bit units. For size 32 that is
            // (32+31)/32 = 1 unit of 4 bytes per row, times 32 rows, for 128 bytes.
            int maskBytes = size * ((size + 31) / 32) * 4;
            // ICONDIR and its one ICONDIRENTRY
            writer.Write((short)0);
            // Type 1 marks an icon rather than a cursor, and the next value says the file holds
            // one image.
            writer.Write((short)1);
            writer.Write((short)1);
            // The (byte) casts fit width and height into the one byte each that the entry allows.
            // The two zero bytes that follow are the palette count and a reserved byte.
            writer.Write((byte)size);
            writer.Write((byte)size);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((short)1);
            writer.Write((short)32);
            // Length of the image data: the 40-byte header plus pixels plus mask, which is 4264
            // for size 32.
            writer.Write(40 + pixelBytes + maskBytes);
            // The image data starts right after the 6-byte directory header and its single 16-byte
            // entry, at offset 22.
            writer.Write(6 + 16);
            // BITMAPINFOHEADER; the height counts the image and its mask
            writer.Write(40);
            writer.Write(size);
            writer.Write(size * 2);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(0);
            writer.Write(pixelBytes + maskBytes);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(new byte[pixelBytes + maskBytes]);
            writer.Flush();
            // Rewinds the stream because Icon reads from the current position, and the writer left
            // it at the end.
            stream.Position = 0;
            return new Icon(stream);
        }
    }
}
