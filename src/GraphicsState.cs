/*
 * Holds the font, the size and the transform matrix for one graphics-state level. The copy
 * constructor shares the same TextMatrix object rather than cloning it.
 */
using iTextSharp.text.pdf;

namespace DalreTra
{
    public class GraphicsState
    {
        public GraphicsState()
        {
            fontSize = 0;
            font = null;
            // Starts from the identity matrix.
            currentTransformMatrix = new TextMatrix();
        }

        public GraphicsState(GraphicsState gs)
        {
            fontSize = gs.fontSize;
            font = gs.font;
            currentTransformMatrix = gs.currentTransformMatrix;
        }

        public float fontSize;
        public DocumentFont font;
        public TextMatrix currentTransformMatrix;
    }
}
