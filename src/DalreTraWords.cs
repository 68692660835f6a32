/*
 * Pairs a text value with an iTextSharp Rectangle for its position; setter methods assign both,
 * and properties read them.
 */
using iTextSharp.text;

namespace DalreTra
{
  public class DalreTraWords
  {
    private Rectangle coords;
    private string value;
    public DalreTraWords()
    {
      // Coords starts as a zero-size rectangle rather than null, while Value stays null until
      // SetValue runs.
      coords = new Rectangle(0, 0);
    }

    public void SetCoords(Rectangle coords)
    {
      this.coords = coords;
    }

    public void SetValue(string value)
    {
      this.value = value;
    }

    public string Value{ get { return value;} }
    public Rectangle Coords { get { return coords; } }
  }
}
