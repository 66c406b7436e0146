using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SeoTools.Razor;
using SeoTools.Utils;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>
    /// Paths behind the text, template and image functions that no test of the functions takes
    /// (FunctionsTextTests): blank cells in Distinct's row hash, Razor rendering a row by name as
    /// the connectors and the string builder do, and the EXIF block of a JPEG.
    /// </summary>
    [Collection("AddIn")]
    public class TextTests
    {
        // Distinct keeps a row when no earlier row has its hash; equal rows, blanks included, hash alike.
        [Fact]
        public void MatrixRowHashIsEqualForEqualRowsOnly()
        {
            var m = new object[,] { { "a", 1.0, null }, { "a", 1.0, null }, { "a", null, 1.0 } };

            Assert.Equal(MatrixRowHash.GetFromRow(m, 0).Hash, MatrixRowHash.GetFromRow(m, 1).Hash);
            Assert.NotEqual(MatrixRowHash.GetFromRow(m, 0).Hash, MatrixRowHash.GetFromRow(m, 2).Hash);
            Assert.Equal(2, MatrixRowHash.GetFromRow(m, 2).Row);
        }

        // Razor(template, vector): the cells under "$"; the connectors and the string builder render a row by name.
        [Fact]
        public void RazorRendersTheModelByName()
        {
            var row = new DynamicDictionary(new Dictionary<string, object> { { "Name", "World" }, { "$", new object[] { "x", 2.0 } } });

            Assert.Equal("Hello World", RazorMethods.Render("Hello @Model.Name", row));
            Assert.Equal("2", RazorMethods.ProcessTemplate("@Model.Dictionary[\"$\"][1]", row));
            Assert.ThrowsAny<Exception>(() => RazorMethods.Render("@Model.Name(", row));
        }

        // ImageProperties: size from the bitmap, camera tags from the EXIF block of a JPEG.
        [Fact]
        public async Task ImagePropertiesReadsSizeAndExifOfAJpeg()
        {
            var file = WriteTemp("photo.jpg", Jpeg(withExif: true));

            var p = await ImageProperties.Get(new Uri(file).AbsoluteUri);

            Assert.Equal(("jpeg", "photo.jpg", 4, 3), (p.FileType, p.FileName, p.Width, p.Height));
            Assert.Equal(("Canon", "EOS", (ushort?)6), (p.EquipmentManufacturer, p.EquipmentModel, p.Orientation));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), p.Created);
            Assert.Equal(51.51, p.Latitude.Value, 6);
            Assert.Equal(-0.5, p.Longitude.Value, 6);
            Assert.Equal((true, true, false), (p.ExifFlashFired, p.ExifFlashAutoMode, p.ExifFlashCompulsoryFlash));
        }

        [Fact]
        public async Task ImagePropertiesLeavesExifEmptyWithoutAnExifBlockAndRejectsNonImages()
        {
            var plain = await ImageProperties.Get(new Uri(WriteTemp("plain.jpg", Jpeg(withExif: false))).AbsoluteUri);
            Assert.Equal((4, (string)null, (DateTime?)null), (plain.Width, plain.EquipmentManufacturer, plain.Created));

            await Assert.ThrowsAsync<InvalidDataException>(() => ImageProperties.Get(new Uri(WriteTemp("text.jpg", Encoding.ASCII.GetBytes("no image"))).AbsoluteUri));
        }

        private static string WriteTemp(string name, byte[] data)
        {
            var dir = Path.Combine(Path.GetTempPath(), "seotools-text-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>A 4x3 JPEG; with EXIF it has an APP1 block with camera, date, flash and GPS tags.</summary>
        private static byte[] Jpeg(bool withExif)
        {
            byte[] jpeg;
            using (var bitmap = new Bitmap(4, 3))
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Jpeg);
                jpeg = ms.ToArray();
            }
            if (!withExif) return jpeg;

            var tiff = Tiff(
                new[] { Ascii(0x010F, "Canon"), Ascii(0x0110, "EOS"), Short(0x0112, 6), Pointer(0x8769, 1), Pointer(0x8825, 2) },
                new[] { Ascii(0x9003, "2024:05:06 07:08:09"), Short(0x9209, 25) },
                new[] { Ascii(1, "N"), Rationals(2, 51, 30, 36), Ascii(3, "W"), Rationals(4, 0, 30, 0) });
            var app1 = new List<byte> { 0xFF, 0xE1, (byte)((tiff.Length + 8) >> 8), (byte)(tiff.Length + 8) };
            app1.AddRange(Encoding.ASCII.GetBytes("Exif\0\0"));
            app1.AddRange(tiff);
            return jpeg.Take(2).Concat(app1).Concat(jpeg.Skip(2)).ToArray();
        }

        // An IFD entry: tag, type (2 text, 3 short, 4 long, 5 rational), count, value bytes, or the index of the IFD it points at.
        private static (ushort Tag, ushort Type, int Count, byte[] Data, int Ifd) Ascii(ushort tag, string s) => (tag, 2, s.Length + 1, Encoding.ASCII.GetBytes(s + "\0"), -1);
        private static (ushort, ushort, int, byte[], int) Short(ushort tag, ushort v) => (tag, 3, 1, BitConverter.GetBytes(v), -1);
        private static (ushort, ushort, int, byte[], int) Pointer(ushort tag, int ifd) => (tag, 4, 1, null, ifd);
        private static (ushort, ushort, int, byte[], int) Rationals(ushort tag, params uint[] v) =>
            (tag, 5, v.Length, v.SelectMany(x => BitConverter.GetBytes(x).Concat(BitConverter.GetBytes(1u))).ToArray(), -1);

        /// <summary>A little-endian TIFF block: the IFDs one after another, then the values longer than four bytes.</summary>
        private static byte[] Tiff(params (ushort Tag, ushort Type, int Count, byte[] Data, int Ifd)[][] ifds)
        {
            var offsets = new int[ifds.Length];
            var position = 8;
            for (var i = 0; i < ifds.Length; i++)
            {
                offsets[i] = position;
                position += 2 + 12 * ifds[i].Length + 4;
            }
            var head = new List<byte> { (byte)'I', (byte)'I', 42, 0 };
            head.AddRange(BitConverter.GetBytes(8));
            var data = new List<byte>();
            foreach (var ifd in ifds)
            {
                head.AddRange(BitConverter.GetBytes((ushort)ifd.Length));
                foreach (var e in ifd)
                {
                    head.AddRange(BitConverter.GetBytes(e.Tag));
                    head.AddRange(BitConverter.GetBytes(e.Type));
                    head.AddRange(BitConverter.GetBytes(e.Count));
                    if (e.Data == null)
                        head.AddRange(BitConverter.GetBytes(offsets[e.Ifd]));
                    else if (e.Data.Length <= 4)
                        head.AddRange(e.Data.Concat(new byte[4 - e.Data.Length]));
                    else
                    {
                        head.AddRange(BitConverter.GetBytes(position + data.Count));
                        data.AddRange(e.Data);
                    }
                }
                head.AddRange(BitConverter.GetBytes(0));
            }
            return head.Concat(data).ToArray();
        }
    }
}
