/*
 * Concatenates the pages of several PDF files, in the order given, into one new PDF file. The
 * constructor opens the output stream and sets the PdfCopy writer, and then the private Merge
 * method uses that writer once for each input file.
 */
using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DalreTra
{
    public class DalreTraMerge
    {
        private PdfCopy writer = null;

        private bool Merge(String fileToMerge)
        {
            PdfReader oReader = new PdfReader(fileToMerge);
            try
            {
                // Named destinations are turned into explicit ones so that links inside the copied
                // pages still point somewhere.
                oReader.ConsolidateNamedDestinations();
                // iText numbers pages from 1, so the loop runs up to and including NumberOfPages.
                for (int i = 1; i <= oReader.NumberOfPages; i++)
                {
                    writer.AddPage(writer.GetImportedPage(oReader, i));
                }
            }
            finally
            {
                // The input is closed in finally so the file is released even if copying throws.
                oReader.Close();
            }

            return true;
        }

        public DalreTraMerge(String newFile, String[] filesToMerge)
        {
            Document oDocument = new Document();

            using (var fs = new FileStream(newFile, FileMode.Create))
            {
                writer = new PdfCopy(oDocument, fs);
                if (writer == null)
                {
                    return;
                }

                oDocument.Open();
                foreach (String fileToMerge in filesToMerge)
                {
                    Merge(fileToMerge);
                }
                writer.Close();
                oDocument.Close();
            }
        }
    }
}
