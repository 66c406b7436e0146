using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NVelocityTemplateEngine;
using SeoTools.Razor;
using SeoTools.Utils;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>
    /// The classes behind the text, template and image worksheet functions. The SeoToolsFunctions
    /// parts that hold those functions are not in the build yet (they also hold web functions),
    /// so the classes are tested as the functions call them.
    /// </summary>
    [Collection("AddIn")]
    public class TextTests
    {
        // NiceColors: the base colour first, then hues spread evenly round the wheel.
        [Theory]
        [InlineData("#ff0000", 3, false, new[] { "#ff0000", "#00ff00", "#0000ff" })]
        [InlineData("blue", 2, true, new[] { "0000ff", "feff00" })]
        public void NiceColorsTurnTheHueOfTheBaseColour(string baseColor, int howMany, bool skipHash, string[] expected)
        {
            var colors = ColorUtils.NiceColors(baseColor, howMany, skipHash);

            Assert.Equal(expected, colors.Cast<object>().ToArray());
        }

        [Fact]
        public void NiceColorsRejectsAnUnknownColourName()
        {
            Assert.ThrowsAny<Exception>(() => ColorUtils.NiceColors("not a colour", 2, false));
        }

        // Distinct keeps a row when no earlier row has its hash; equal rows, blanks included, hash alike.
        [Fact]
        public void MatrixRowHashIsEqualForEqualRowsOnly()
        {
            var m = new object[,] { { "a", 1.0, null }, { "a", 1.0, null }, { "a", null, 1.0 } };

            Assert.Equal(MatrixRowHash.GetFromRow(m, 0).Hash, MatrixRowHash.GetFromRow(m, 1).Hash);
            Assert.NotEqual(MatrixRowHash.GetFromRow(m, 0).Hash, MatrixRowHash.GetFromRow(m, 2).Hash);
            Assert.Equal(2, MatrixRowHash.GetFromRow(m, 2).Row);
        }

        // Velocity(template, vector): the values as $1, $2 …, the helpers as an object, as the function builds its context.
        [Theory]
        [InlineData("#foreach($p in $t.Split($1, \",\"))[$p]#end", "[a][b][c]")]
        [InlineData("#if($2 > 10)big#elseif($2 > 1)mid#{else}small#end ${2}", "mid 5")]
        [InlineData("#set($x = \"$1!\")$x $!missing $missing", "a,b,c!  $missing")]
        [InlineData("$t.Split($1, \",\").Length #foreach($i in [1..3])$velocityCount#end", "3 123")]
        public void VelocityRendersTheValuesAndTheTemplateHelpers(string template, string expected)
        {
            IDictionary context = new Hashtable { { "1", "a,b,c" }, { "2", 5.0 }, { "t", new VelocityTemplates() } };

            var result = NVelocityEngineFactory.CreateNVelocityMemoryEngine(true).Process(context, template);

            Assert.Equal(expected, result);
        }

        [Fact]
        public void VelocityRejectsAnUnclosedDirective()
        {
            Assert.Throws<VelocityException>(() => NVelocityEngineFactory.CreateNVelocityMemoryEngine(true).Process(new Hashtable(), "#if(true)x"));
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

        // DumpTo hands its array to the workbook model: it writes the cells, names the table, stores it in the
        // workbook and answers with a summary; a second dump from the same cell replaces the first.
        [Fact]
        public void WorkbookModelWritesTheDumpAndKeepsItInTheWorkbook()
        {
            var app = (Microsoft.Office.Interop.Excel.Application)ExcelDna.Integration.ExcelDnaUtil.Application;
            var book = app.Workbooks.Add();
            var udf = app.Range["A1"];
            udf.Formula = "=DumpTo(X1:Y2,C3)";
            var model = new WorkbookModel(book);

            var shown = model.CheckAndAddTable(TableTypeEnum.DumpTo, app.Range["C3:D4"], udf, new object[,] { { 1.0, 2.0 }, { 3.0, 4.0 } }, "[Book]Sheet1!$C$3", false);

            Assert.Equal("[DumpTo|[Book]Sheet1!$C$3|2R x 2C|X1:Y2]", shown);
            Assert.Equal(new object[] { 1.0, 2.0, 3.0, 4.0 }, new[] { "C3", "D3", "C4", "D4" }.Select(a => app.Range[a].Value).ToArray());
            Assert.Single(new WorkbookModel(book).GetTables());

            model.CheckAndAddTable(TableTypeEnum.DumpTo, app.Range["C3"], udf, new object[,] { { 9.0 } }, "[Book]Sheet1!$C$3", false);
            Assert.Equal(new object[] { 9.0, null, null }, new[] { "C3", "D3", "D4" }.Select(a => app.Range[a].Value).ToArray());
            Assert.Equal("Destination range overlaps source UDF cell",
                model.CheckAndAddTable(TableTypeEnum.DumpTo, app.Range["A1:B2"], udf, new object[,] { { 1.0 } }, "[Book]Sheet1!$A$1", false));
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
