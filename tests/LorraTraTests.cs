/*
 * Checks LorraTra against PDFs written on the fly with iTextSharp. Each test draws words at known
 * text-space places, saves the file under a fresh name in the temp folder, then asks one LorraTra
 * job about it. WritePdf owns the document and the stream and hands the drawing to a lambda.
 * ShowText puts one word in its own text block at an absolute place, and WritePlain builds the
 * two-word page most tests share. Expected positions follow one scale: 200 points across reads
 * 508, and 20 points lower reads 50.8 further down.
 */
using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DalreTra;
using Xunit;

namespace DalreTra.Tests
{
    /// <summary>
    /// Each test writes the PDF it reads, with words at known places, and asks LorraTra about it.
    /// Helvetica 10 with the text matrix at 200, 400 on an A4 page is read at Left 508, Top 1127.62.
    /// </summary>
    public class LorraTraTests
    {
        private static String WritePdf(Rectangle pageSize, Action<PdfContentByte, BaseFont, BaseFont> draw)
        {
            // A fresh GUID name keeps repeated or parallel runs from writing into the same file.
            String pdfFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            Document oDocument = new Document(pageSize);
            using (var fs = new FileStream(pdfFileName, FileMode.Create))
            {
                PdfWriter writer = PdfWriter.GetInstance(oDocument, fs);
                oDocument.Open();
                // Both fonts use WinAnsi encoding, which holds à and £, and neither is embedded;
                // each test picks the one it needs.
                draw(writer.DirectContent, BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false), BaseFont.CreateFont(BaseFont.COURIER, BaseFont.WINANSI, false));
                // Closing the document finishes the PDF while the stream is still open, and the
                // using block then closes the file so LorraTra can read it.
                oDocument.Close();
            }
            return pdfFileName;
        }

        private static void ShowText(PdfContentByte cb, BaseFont font, float size, float x, float y, String text)
        {
            cb.BeginText();
            cb.SetFontAndSize(font, size);
            // The text matrix sets an absolute place, and each call gets its own BT/ET block, so
            // every word drawn here starts fresh.
            cb.SetTextMatrix(x, y);
            cb.ShowText(text);
            cb.EndText();
        }

        private static String WritePlain()
        {
            // Plain reads at Left 508, Top 1127.62, and the line with à and £ reads at Left 254,
            // Top 365.62, as the Debug test shows.
            return WritePdf(PageSize.A4, (cb, helvetica, courier) =>
            {
                ShowText(cb, helvetica, 10, 200, 400, "Plain");
                ShowText(cb, helvetica, 10, 100, 700, "Net à payer £");
            });
        }

        [Fact]
        public void ValueExists_FindsWordWhateverItsCaseAndRunsOfSpaces()
        {
            String pdf = WritePlain();

            // Passes only if matching ignores case and collapses runs of spaces, the leading and
            // trailing ones included.
            Assert.True(LorraTra.ValueExists(pdf, "  net   à PAYER  £ "));
            // The missing à keeps this from matching even though the other words are on the page.
            Assert.False(LorraTra.ValueExists(pdf, "Net payer"));
        }

        [Fact]
        public void ValueAt_ReadsWordAtItsPlaceWithinTheWidenedArea()
        {
            String pdf = WritePlain();
            String value;

            LorraTra.ValueAt(pdf, 500, 1120, 520, 1140, out value);
            Assert.Equal("Plain", value);
            // delta widens the area by 1 on every side: Left 508 still lies in 509..520.
            LorraTra.ValueAt(pdf, 509, 1128.5f, 520, 1140, out value);
            Assert.Equal("Plain", value);
            // Left 509.5 widens only to 508.5, past the word's 508, so nothing is found and the
            // value is empty.
            LorraTra.ValueAt(pdf, 509.5f, 1120, 520, 1140, out value);
            Assert.Equal("", value);
        }

        [Fact]
        public void ValueAtIs_ComparesOnlyTheWordsInTheArea()
        {
            String pdf = WritePlain();

            Assert.True(LorraTra.ValueAtIs(pdf, 500, 1120, 520, 1140, "plain"));
            // The area from 500 to 520 across and 1120 to 1140 down holds only Plain, so text from
            // elsewhere on the page does not match.
            Assert.False(LorraTra.ValueAtIs(pdf, 500, 1120, 520, 1140, "Net à payer £"));
            // Both words lie in this area, and the value stays as it was normalized for the first.
            Assert.True(LorraTra.ValueAtIs(pdf, 0, 0, 600, 1200, "net à payer £"));
        }

        [Fact]
        public void Debug_WritesOneLinePerWordIntoANewSubfolderOfTheTempFolder()
        {
            String pdf = WritePlain();
            // Path.GetTempPath reads TMPDIR on Unix, so setting it sends Debug's output into the
            // fresh folder, and the finally restores it for the other tests.
            String oldTemp = Environment.GetEnvironmentVariable("TMPDIR");
            String temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                Environment.SetEnvironmentVariable("TMPDIR", temp);
                Assert.True(LorraTra.Debug(pdf));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", oldTemp);
            }

            // Searches all subfolders because Debug writes into a folder of its own, and the file
            // keeps the PDF's name.
            String[] debugFiles = Directory.GetFiles(temp, Path.GetFileName(pdf), SearchOption.AllDirectories);
            // Words come in drawing order, each with the same Left and Top that ValueAt matches
            // against.
            Assert.Equal(new[] { "Text Plain : - X : 508 - Y : 1127.62", "Text Net à payer £ : - X : 254 - Y : 365.62" }, File.ReadAllLines(Assert.Single(debugFiles)));
        }

        [Fact]
        public void Merge_KeepsEveryPageInTheOrderOfTheFiles()
        {
            String first = WritePlain();
            String second = WritePdf(PageSize.A5, (cb, helvetica, courier) => ShowText(cb, helvetica, 10, 50, 50, "Second"));
            String merged = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

            Assert.True(LorraTra.Merge(2, new[] { first, second }, merged));

            PdfReader oReader = new PdfReader(merged);
            Assert.Equal(2, oReader.NumberOfPages);
            // A4 and A5 differ in height, so comparing heights proves the pages kept the order of
            // the input files.
            Assert.Equal(PageSize.A4.Height, oReader.GetPageSize(1).Height);
            Assert.Equal(PageSize.A5.Height, oReader.GetPageSize(2).Height);
            oReader.Close();
            // Finding the second file's word shows that its content came through, not just its
            // page size.
            Assert.True(LorraTra.ValueExists(merged, "Second"));
        }

        [Fact]
        public void Reader_SplitsWordsAtTdAndEtAndPlacesEachWhereItsTextStarts()
        {
            String pdf = WritePdf(PageSize.A4, (cb, helvetica, courier) =>
            {
                cb.BeginText();
                cb.SetFontAndSize(helvetica, 10);
                cb.MoveText(200, 400);
                cb.ShowText("Hello");
                // Td moves 20 down from the line start, so World starts at 200, 380 while Hello
                // stays at 200, 400.
                cb.MoveText(0, -20);
                cb.ShowText("World");
                cb.EndText();
                ShowText(cb, helvetica, 10, 300, 400, "Third");
            });
            String value;

            // Neither pair may join into one word: Td separates the first pair and ET the second.
            Assert.False(LorraTra.ValueExists(pdf, "HelloWorld"));
            Assert.False(LorraTra.ValueExists(pdf, "WorldThird"));
            // The second line is 20 points lower: 50.8 further down from the top.
            LorraTra.ValueAt(pdf, 508, 1178.42f, 508, 1178.42f, out value);
            Assert.Equal("World", value);
            LorraTra.ValueAt(pdf, 508, 1127.62f, 508, 1127.62f, out value);
            Assert.Equal("Hello", value);
        }

        [Fact]
        public void Reader_TurnsTJGapsIntoSpacesOnlyInMonospacedFonts()
        {
            String pdf = WritePdf(PageSize.A4, (cb, helvetica, courier) =>
            {
                PdfTextArray gapped = new PdfTextArray("Net");
                // At size 10 the -1250 moves the next glyphs 12.5 points right, since a TJ number
                // counts thousandths of the font size.
                gapped.Add(-1250);
                gapped.Add("payer");
                cb.BeginText();
                cb.SetFontAndSize(courier, 10);
                cb.SetTextMatrix(200, 400);
                cb.ShowText(gapped);
                cb.SetFontAndSize(helvetica, 10);
                // Helvetica is drawn 100 points lower, which reads 254 further down: Top 1381.62,
                // inside the 1370 to 1390 area asked for below.
                cb.SetTextMatrix(200, 300);
                cb.ShowText(gapped);
                cb.EndText();
            });
            String value;

            // Courier's space is 600 wide: a gap of 1250 makes two spaces.
            LorraTra.ValueAt(pdf, 500, 1120, 520, 1140, out value);
            Assert.Equal("Net  payer", value);
            LorraTra.ValueAt(pdf, 500, 1370, 520, 1390, out value);
            Assert.Equal("Netpayer", value);
        }

        [Fact]
        public void ValueAt_FindsAWordUnderAScalingTransformWhereItIsDrawn()
        {
            String pdf = WritePdf(PageSize.A4, (cb, helvetica, courier) =>
            {
                cb.SaveState();
                // Halving the CTM maps the text matrix 400, 800 at size 20 onto 200, 400 at size
                // 10. That is Plain's place and size, so the same area finds the word.
                cb.ConcatCtm(0.5f, 0, 0, 0.5f, 0, 0);
                ShowText(cb, helvetica, 20, 400, 800, "Scaled");
                cb.RestoreState();
            });
            String value;

            LorraTra.ValueAt(pdf, 500, 1120, 520, 1140, out value);
            Assert.Equal("Scaled", value);
        }
    }
}
