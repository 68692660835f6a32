/*
 * Holds one extracted word: its text, which SetValue builds up piece by piece, and a Rectangle
 * whose Left and Top hold the word's anchor point.
 */
using System;
using iTextSharp.text;

namespace DalreTra
{
    public class DalreTraWord
    {
        private Rectangle coords;
        private String value;

        public DalreTraWord()
        {
            coords = new Rectangle(0, 0);
        }

        public void SetCoords(Rectangle coords)
        {
            this.coords = coords;
        }

        public void SetValue(String value)
        {
            // Appends rather than replaces, and a null starting value joins as empty.
            this.value += value;
        }

        public String Value
        {
            get { return this.value; }
        }

        public Rectangle Coords
        {
            get { return coords; }
        }
    }
}
