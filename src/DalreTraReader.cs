/*
 * Records the words taken from a PDF and answers text queries about them. EndWord works out a
 * finished word's position from its text matrix, the current graphics state and the font metrics,
 * then appends the word to wordsList. ValueExists, ValueAt, ValueAtIs and Debug each scan the
 * whole list. ParseState carries the graphics-state stack, the current word and the matrices
 * between StartWord and EndWord. The GetBytesFrom helpers flatten PDF content objects (streams,
 * arrays and references) into one byte array.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace DalreTra
{
    public partial class DalreTraReader
    {
        /// <summary>
        /// Words in the order EndWord appended them, and that order decides which match ValueAt
        /// returns.
        /// </summary>
        private List<DalreTraWord> wordsList;
        /// <summary>
        /// Tolerance added on every side of a query rectangle, in the same scaled units EndWord
        /// gives to coordinates.
        /// </summary>
        private float delta = 1;
        private Boolean TransformTranslateToSpace = false;
        /// <summary>
        /// Gives Debug the name of its output file.
        /// </summary>
        private string fileName;

        private String ReformatString(String valueToSearch)
        {
            // The loop is needed because one Replace pass only halves a run of spaces, so four
            // spaces become two and then one.
            while (valueToSearch.Contains("  "))
            {
                valueToSearch = valueToSearch.Replace("  ", " ");
            }

            // Runs the text through ISO-8859-8 bytes read back as UTF-8, so that the query and the
            // stored word get the same mapping before they are compared.
            valueToSearch = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(valueToSearch));

            return valueToSearch.Trim().ToUpper();
        }

        public bool ValueExists(String valueToSearch)
        {
            bool bExists = false;
            // Normalized once: a second pass turns a replaced character into '?'.
            valueToSearch = ReformatString(valueToSearch);

            foreach (var oWord in wordsList)
            {
                String strCompare = ReformatString(oWord.Value);

                // Using |= keeps the scan going after a match, and the result is true if any word
                // matched; an empty list gives false.
                bExists |= (strCompare.Trim().Equals(valueToSearch, StringComparison.InvariantCultureIgnoreCase));
            }

            return bExists;
        }

        /// <summary>
        /// Each word is tested only at its Left/Top anchor point, not over its full extent. For
        /// example, with delta 1 the rectangle (10,20)-(30,40) accepts Left from 9 to 31 and Top
        /// from 19 to 41.
        /// </summary>
        public String ValueAt(float ulx, float uly, float brx, float bry)
        {
            String result = "";

            foreach (var oWord in wordsList)
            {
                if (oWord.Coords.Left.IsInRange(ulx - delta, brx + delta) && oWord.Coords.Top.IsInRange(uly - delta, bry + delta))
                {
                    // A later match overwrites an earlier one, so the last matching word in the
                    // list wins; if nothing matches, the result is an empty string.
                    result = oWord.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same widened-rectangle test as ValueAt, but returns true if any word inside the
        /// rectangle equals value once ReformatString has been applied to both.
        /// </summary>
        public bool ValueAtIs(float ulx, float uly, float brx, float bry, String value)
        {
            bool bExists = false;
            value = ReformatString(value);

            foreach (var oWord in wordsList)
            {
                if (oWord.Coords.Left.IsInRange(ulx - delta, brx + delta) && oWord.Coords.Top.IsInRange(uly - delta, bry + delta))
                {
                    String result = ReformatString(oWord.Value);

                    bExists = bExists || (result.Trim().Equals(value, StringComparison.InvariantCultureIgnoreCase));
                }
            }

            return bExists;
        }

        public bool Debug()
        {
            // The dump goes into a fixed subfolder of the temp directory, named after the PDF, and
            // any earlier dump is overwritten.
            String tmp_text = Path.Combine(System.IO.Path.GetTempPath(), @"Sage/Paie i7", Path.GetFileName(fileName));
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(tmp_text));
            using (StreamWriter w = new StreamWriter(tmp_text, false))
            {
                foreach (var oWord in wordsList)
                {
                    w.WriteLine("Text {2} : - X : {0} - Y : {1}", Math.Round(oWord.Coords.Left, 2).ToString(), Math.Round(oWord.Coords.Top, 2).ToString(), oWord.Value);
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the reference and then handles the result by its type, recursing for nested
        /// references and arrays; any other type gives an empty array.
        /// </summary>
        private static byte[] GetBytesFromIndirectObject(PrIndirectReference objIndirect)
        {
            byte[] objResult = new byte[0];

            var dctPdfObject = PdfReader.GetPdfObject(objIndirect);


            if (dctPdfObject.Type == PdfObject.INDIRECT)
            {
                // handle indirect references
                objResult = GetBytesFromIndirectObject((PrIndirectReference)dctPdfObject);
            }
            else if (dctPdfObject.Type == PdfObject.STREAM)
            {
                // handle streams (i.e /Contents)
                objResult = GetBytesFromStream((PrStream)PdfReader.GetPdfObject(dctPdfObject));
            }
            else if (dctPdfObject.Type == PdfObject.ARRAY)
            {
                // handle arrays (make a sum and return the bytes...
                objResult = GetBytesFromArray((PdfArray)dctPdfObject);
            }


            return objResult;
        }


        private static byte[] GetBytesFromStream(PrStream objStream)
        {
            return PdfReader.GetStreamBytes(objStream);
        }

        /// <summary>
        /// Joins the bytes of each element in array order.
        /// </summary>
        private static byte[] GetBytesFromArray(PdfArray objArray)
        {
            var objResult = new byte[0];

            var msResult = new MemoryStream();


            System.util.ListIterator<PdfObject> itItem = objArray.GetListIterator();

            // loop through the elements

            while (itItem.HasNext())
            {
                var dctPdfObject = itItem.Next();
                if (dctPdfObject.Type == PdfObject.INDIRECT)
                {
                    // handle indirect references
                    objResult = GetBytesFromIndirectObject((PrIndirectReference)dctPdfObject);
                }
                else if (dctPdfObject.Type == PdfObject.STREAM)
                {
                    // handle streams (i.e /Contents)
                    objResult = GetBytesFromStream((PrStream)PdfReader.GetPdfObject(dctPdfObject));
                }
                else if (dctPdfObject.Type == PdfObject.ARRAY)
                {
                    // handle arrays (make a sum and return the bytes...)
                    objResult = GetBytesFromArray((PdfArray)dctPdfObject);
                }

                // write the results...
                msResult.Write(objResult, 0, objResult.Length);
                // A space after each element stops the last token of one stream from running into
                // the first token of the next.
                msResult.WriteByte(0x20);
            }

            objResult = msResult.ToArray();

            return objResult;
        }
        
        /// <summary>
        /// A mutable struct, so it is passed by ref, and StartWord and EndWord change the caller's
        /// copy rather than a copy of their own.
        /// </summary>
        private struct ParseState
        {
            /// <summary>
            /// The top of this stack is the graphics state that EndWord reads for the font, the
            /// size and the transform.
            /// </summary>
            public Stack<GraphicsState> gss;
            public DalreTraWord word;
            public TextMatrix tm;
            public TextMatrix tsm;
            public float userUnit;
            public PdfReader reader;
        }

        /// <summary>
        /// Returns true when every nonzero entry in the current font's Widths table is the same.
        /// Zero entries are skipped, so a table of all zeros also gives true.
        /// </summary>
        private static Boolean IsMonospaced(ref ParseState state)
        {
            int glyphWidth = 0;
            int[] widths = state.gss.Peek().font.Widths;
            foreach (int width in widths)
            {
                if (width != 0)
                {
                    if (glyphWidth != 0 && glyphWidth != width)
                    {
                        return false;
                    }
                    glyphWidth = width;
                }
            }
            return true;
        }
        
        private static void StartWord(ref ParseState state)
        {
            // Clears tm, so whatever parses the word must set tm before EndWord runs, because
            // EndWord uses it directly.
            state.word = new DalreTraWord();
            state.tm = null;
            state.tsm = null;
        }

        private void EndWord(ref ParseState state)
        {
            if (state.tsm != null)
            {
                // Combines the matrices for a row vector: a point is multiplied by tsm, then tm,
                // then the graphics-state transform.
                state.tm = state.tsm.Multiply(state.tm);
            }

            if (state.gss.Peek().currentTransformMatrix != null)
            {
                state.tm = state.tm.Multiply(state.gss.Peek().currentTransformMatrix);
            }

            // Font metrics at fontSize are multiplied by 1000/fontSize to get them back in
            // thousandths of the em.
            Single bboxTop = state.gss.Peek().font.GetFontDescriptor(BaseFont.BBOXURY, state.gss.Peek().fontSize) * 1000 / state.gss.Peek().fontSize;
            Single bboxBottom = state.gss.Peek().font.GetFontDescriptor(BaseFont.BBOXLLY, state.gss.Peek().fontSize) * 1000 / state.gss.Peek().fontSize;
            Single ascent = state.gss.Peek().font.GetFontDescriptor(BaseFont.ASCENT, state.gss.Peek().fontSize) * 1000 / state.gss.Peek().fontSize;
            Single descent = state.gss.Peek().font.GetFontDescriptor(BaseFont.DESCENT, state.gss.Peek().fontSize) * 1000 / state.gss.Peek().fontSize;

            // Takes the taller of bbox top and ascent and the lower of bbox bottom and descent,
            // then scales both so that they span 1000. For example, max 900 and min -300 give
            // ascent 750 and descent -250.
            Single max = Math.Max(bboxTop, ascent);
            Single min = Math.Min(bboxBottom, descent);

            ascent = max * 1000 / (max - min);
            descent = min * 1000 / (max - min);

            // Converts to text-space size; at fontSize 10 the example values become 7.5 and -2.5.
            ascent = ascent / 1000 * state.gss.Peek().fontSize;
            descent = descent / 1000 * state.gss.Peek().fontSize;

            // Transforms the point (0, descent) through tm, which gives the lower-left corner of
            // the glyph box under the baseline origin.
            Single x = 0 * state.tm.c11 + descent * state.tm.c21 + 1 * state.tm.c31;
            Single y = 0 * state.tm.c12 + descent * state.tm.c22 + 1 * state.tm.c32;

            x = x * state.userUnit * 2.54f;
            y = y * state.userUnit * 2.54f;

            state.word.Coords.Left = x;
            state.word.Coords.Top = y;


            // Flips y against the height of page 1 so that Top grows downward from the top of the
            // page; every word uses the height of page 1.
            state.word.Coords.Top = state.reader.GetPageSize(1).Height * state.userUnit * 2.54f - state.word.Coords.Top;

            wordsList.Add(state.word);
            // The matrices are cleared so the next word does not pick up this word's transform.
            state.tm = null;
            state.tsm = null;
        }
    }
}
