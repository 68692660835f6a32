/*
 * Turns a command line into one LorraTra call and prints what it returns. The first argument picks
 * the job and the second is the PDF path, or the output path for Merge; the rest feed that job. An
 * unknown command prints nothing.
 */
using System;
using System.Globalization;
using System.Linq;

namespace DalreTra.Example
{
    /// <summary>
    /// Plays the outside caller: one command per job of LorraTra, printing what the job returns.
    /// An area is given as ulx uly brx bry.
    /// </summary>
    public class Program
    {
        public static void Main(String[] args)
        {
            switch (args[0])
            {
                case "ValueExists":
                    Console.WriteLine(LorraTra.ValueExists(args[1], args[2]));
                    break;
                case "ValueAt":
                    float[] area = Area(args);
                    String value;
                    LorraTra.ValueAt(args[1], area[0], area[1], area[2], area[3], out value);
                    Console.WriteLine(value);
                    break;
                case "ValueAtIs":
                    area = Area(args);
                    // The expected value comes after the four area numbers, at args[6].
                    Console.WriteLine(LorraTra.ValueAtIs(args[1], area[0], area[1], area[2], area[3], args[6]));
                    break;
                case "Debug":
                    Console.WriteLine(LorraTra.Debug(args[1]));
                    break;
                case "Merge":
                    String[] filesToMerge = args.Skip(2).ToArray();
                    // Every argument after the output path is an input file, kept in order, and
                    // their count goes first as an unsigned number.
                    Console.WriteLine(LorraTra.Merge((uint)filesToMerge.Length, filesToMerge, args[1]));
                    break;
            }
        }

        private static float[] Area(String[] args)
        {
            // Parses args[2] to args[5] with the invariant culture, so "508.5" reads as 508.5
            // whatever the machine's locale.
            return args.Skip(2).Take(4).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
