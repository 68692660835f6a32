/*
 * Turns a PDF into a list of positioned words by walking each page's content stream one operator
 * at a time. The constructor opens the file and builds a fresh ParseState for each page, holding
 * the page's user unit and a graphics state stack. It then hands the page's content bytes to
 * ParseContent. ParseContent tracks graphics state, font and text position, and gathers shown text
 * into state.word; NextWord, StartWord and EndWord decide where one word stops and the next
 * begins. The state is passed by ref, so every helper works on the same per-page state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using iTextSharp.text.pdf;

namespace DalreTra
{
    public partial class DalreTraReader
    {
        /// <summary>
        /// ReformatString needs the ISO-8859-8 code page, which .NET only knows once the code page
        /// provider is registered.
        /// </summary>
        static DalreTraReader()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Reads every word of every page, in content order, with its position. The file is closed
        /// again before the constructor returns, also when reading it fails.
        /// </summary>
        public DalreTraReader(String pdfFileName)
        {
            fileName = pdfFileName;
            wordsList = new List<DalreTraWord>();

            PdfReader oReader = new PdfReader(pdfFileName);
            try
            {
                // PDF page numbers start at 1, so the loop runs from 1 up to and including
                // NumberOfPages.
                for (int i = 1; i <= oReader.NumberOfPages; i++)
                {
                    PdfDictionary page = oReader.GetPageN(i);
                    PdfObject contents = page.Get(PdfName.Contents);
                    PdfNumber userUnit = page.GetAsNumber(PdfName.Userunit);

                    // A new state per page keeps graphics state, font and the current word from
                    // one page out of the next.
                    ParseState state = new ParseState();
                    state.reader = oReader;
                    // A page without a UserUnit entry falls back to 1, the PDF default scale.
                    state.userUnit = userUnit == null ? 1 : userUnit.FloatValue;
                    state.gss = new Stack<GraphicsState>();
                    // The base entry lets Peek work before any q is seen.
                    state.gss.Push(new GraphicsState());

                    // The way the bytes are read depends on whether the page's Contents entry is
                    // an array or an indirect reference.
                    ParseContent(ref state, page.GetAsDict(PdfName.Resources), contents.IsArray() ? GetBytesFromArray((PdfArray)contents) : GetBytesFromIndirectObject((PrIndirectReference)contents));
                }
            }
            finally
            {
                oReader.Close();
            }
        }

        /// <summary>
        /// Runs through the operators of one page. The text line matrix (the last Tm) and the Td/TD
        /// moves since then are kept here across words; a word takes them when its first text is
        /// shown, so it sits where that text starts.
        /// </summary>
        private void ParseContent(ref ParseState state, PdfDictionary resources, byte[] content)
        {
            TextMatrix lineMatrix = new TextMatrix();
            TextMatrix moves = new TextMatrix();
            PdfContentParser parser = new PdfContentParser(new PrTokeniser(content));
            List<PdfObject> operands = new List<PdfObject>();

            // Parse fills operands with one operator and its operands, with the operator last; an
            // empty list means the stream is used up.
            while (parser.Parse(operands).Count > 0)
            {
                // Only numeric operands are kept, so for Tf the font name is skipped and
                // numbers[0] is the size.
                float[] numbers = operands.OfType<PdfNumber>().Select(n => n.FloatValue).ToArray();
                String text = null;

                switch (operands[operands.Count - 1].ToString())
                {
                    case "q":
                        // Pushing a copy of the top entry means changes made after q are undone by
                        // the matching Q.
                        state.gss.Push(new GraphicsState(state.gss.Peek()));
                        break;
                    case "Q":
                        state.gss.Pop();
                        break;
                    case "cm":
                        // The new matrix is applied before the current CTM, as PDF requires for
                        // cm.
                        state.gss.Peek().currentTransformMatrix = new TextMatrix(numbers[0], numbers[1], numbers[2], numbers[3], numbers[4], numbers[5]).Multiply(state.gss.Peek().currentTransformMatrix);
                        break;
                    case "Tf":
                        state.gss.Peek().font = (DocumentFont)BaseFont.CreateFont((PrIndirectReference)resources.GetAsDict(PdfName.Font).Get((PdfName)operands[0]));
                        state.gss.Peek().fontSize = numbers[0];
                        break;
                    case "BT":
                        StartWord(ref state);
                        // BT resets the text matrices to identity, so positions from an earlier
                        // text object do not carry over.
                        lineMatrix = new TextMatrix();
                        moves = new TextMatrix();
                        break;
                    case "ET":
                        NextWord(ref state);
                        break;
                    case "Tm":
                        // A Tm sets an absolute position, so the word in progress ends first and
                        // the moves gathered so far are cleared.
                        NextWord(ref state);
                        lineMatrix = new TextMatrix(numbers[0], numbers[1], numbers[2], numbers[3], numbers[4], numbers[5]);
                        moves = new TextMatrix();
                        break;
                    case "Td":
                    case "TD":
                        // With TransformTranslateToSpace set, a move inside a word that already
                        // has text adds a space instead of ending the word.
                        if (TransformTranslateToSpace && !String.IsNullOrEmpty(state.word.Value))
                        {
                            state.word.SetValue(" ");
                        }
                        else
                        {
                            NextWord(ref state);
                        }
                        // Moves add up: Td 10 0 followed by Td 0 -12 gives a net offset of (10,
                        // -12) from lineMatrix.
                        moves = new TextMatrix(numbers[0], numbers[1]).Multiply(moves);
                        break;
                    case "Tj":
                    case "'":
                        text = ((PdfString)operands[0]).ToUnicodeString();
                        break;
                    case "\"":
                        // For the " operator the operands are word spacing, character spacing and
                        // then the string, so the string is at index 2.
                        text = ((PdfString)operands[2]).ToUnicodeString();
                        break;
                    case "TJ":
                        text = "";
                        foreach (PdfObject item in ((PdfArray)operands[0]).ArrayList)
                        {
                            if (item.IsString())
                            {
                                text += ((PdfString)item).ToUnicodeString();
                            }
                            else if (IsMonospaced(ref state))
                            {
                                // A gap as wide as the space glyph stands for a space.
                                int spaceWidth = state.gss.Peek().font.GetWidth(' ');
                                float gap = -((PdfNumber)item).FloatValue;
                                if (spaceWidth > 0 && gap >= spaceWidth)
                                {
                                    // The gap is divided by the space width and truncated, so a
                                    // gap of 600 with a space width of 250 gives two spaces.
                                    text += new String(' ', (int)(gap / spaceWidth));
                                }
                            }
                        }
                        break;
                }

                if (!String.IsNullOrEmpty(text))
                {
                    if (String.IsNullOrEmpty(state.word.Value))
                    {
                        // The word's position is taken only when its first text arrives, so later
                        // Td moves within the same word do not shift it.
                        state.tm = lineMatrix;
                        state.tsm = moves;
                    }
                    state.word.SetValue(text);
                }
            }
        }

        /// <summary>
        /// Ends the current word and starts the next one. A word with no text is never added.
        /// </summary>
        private void NextWord(ref ParseState state)
        {
            // An empty word is not ended, so it stays as the current word and is reused by the
            // next shown text.
            if (!String.IsNullOrEmpty(state.word.Value))
            {
                EndWord(ref state);
                StartWord(ref state);
            }
        }
    }
}
