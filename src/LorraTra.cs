/*
 * Gives static entry points with BStr and LPArray marshaling for unmanaged callers. Each query
 * makes a new DalreTraReader from the file name and forwards a single call to it, so no reader is
 * kept between calls.
 */
using System;
using iTextSharp.text;
using System.Runtime.InteropServices;
using iTextSharp.text.pdf;
using System.Runtime.CompilerServices;


namespace DalreTra
{
    public class LorraTra
    {
        public static bool ValueExists([MarshalAs(UnmanagedType.BStr)] String pdfFileName, [MarshalAs(UnmanagedType.BStr)] String value)
        {
            DalreTraReader oDalreTraReader = new DalreTraReader(pdfFileName);

            return oDalreTraReader.ValueExists(value);
        }

        /// <summary>
        /// The text found is returned through the out parameter and marshaled as a BStr; if nothing
        /// matches, it is an empty string.
        /// </summary>
        public static void ValueAt([MarshalAs(UnmanagedType.BStr)] String pdfFileName, float ulx, float uly, float brx, float bry, [MarshalAs(UnmanagedType.BStr)] out String value)
        {
            DalreTraReader oDalreTraReader = new DalreTraReader(pdfFileName);

            value = oDalreTraReader.ValueAt(ulx, uly, brx, bry);
        }

        public static bool ValueAtIs([MarshalAs(UnmanagedType.BStr)] String pdfFileName, float ulx, float uly, float brx, float bry, [MarshalAs(UnmanagedType.BStr)] String value)
        {
            DalreTraReader oDalreTraReader = new DalreTraReader(pdfFileName);

            return oDalreTraReader.ValueAtIs(ulx, uly, brx, bry, value);
        }

        public static bool Debug([MarshalAs(UnmanagedType.BStr)] String pdfFileName)
        {
            DalreTraReader oDalreTraReader = new DalreTraReader(pdfFileName);

            return oDalreTraReader.Debug();
        }

        /// <summary>
        /// SizeParamIndex = 0 tells the marshaler to take the array length from arraySize. All the
        /// merging happens inside the DalreTraMerge constructor, and the object is then dropped;
        /// true is returned once the constructor ends.
        /// </summary>
        public static bool Merge(uint arraySize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, ArraySubType = UnmanagedType.BStr)] String[] filesToMerge, [MarshalAs(UnmanagedType.BStr)] String mergedFile)
        {
            new DalreTraMerge(mergedFile, filesToMerge);

            return true;
        }
    }
}
