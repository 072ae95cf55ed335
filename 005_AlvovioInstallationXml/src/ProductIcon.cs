using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// The icon of a product, kept as the image bytes the listing gives; the images are made
    /// when first asked for.
    /// </summary>
    [Serializable]
    public class ProductIcon
    {
        private readonly byte[] _data;
        [NonSerialized] private Image _image;
        [NonSerialized] private Image _disabledImage;

        public ProductIcon(byte[] data)
        {
            _data = data;
        }

        public Image Image
        {
            get
            {
                if (_image == null && _data != null && _data.Length > 0)
                {
                    _image = Image.FromStream(new MemoryStream(_data));
                }
                return _image;
            }
        }

        /// <summary>
        /// The icon in grey, shown for products that cannot be selected.
        /// </summary>
        public Image DisabledImage
        {
            get
            {
                if (_disabledImage == null && Image != null)
                {
                    _disabledImage = GetGrayScaleImage(Image);
                }
                return _disabledImage;
            }
        }

        /// <summary>
        /// A grey copy of an image, keeping its transparency.
        /// </summary>
        public static Image GetGrayScaleImage(Image source)
        {
            Bitmap gray = new Bitmap(source.Width, source.Height);
            ColorMatrix matrix = new ColorMatrix(new float[][]
            {
                new float[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                new float[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                new float[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 1 }
            });
            using (Graphics g = Graphics.FromImage(gray))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix);
                g.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height),
                    0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }
            return gray;
        }
    }
}
