/*
 * A 3×3 affine matrix in row-vector form, [a b 0; c d 0; e f 1], matching PDF's six-number
 * matrices. Every constructor here leaves the third column as 0, 0, 1.
 */
using iTextSharp.text.pdf;

namespace DalreTra
{
    public class TextMatrix
    {
        public float c11;
        public float c12;
        public float c13;
        public float c21;
        public float c22;
        public float c23;
        public float c31;
        public float c32;
        public float c33;

        public TextMatrix()
        {
            this.c11 = 1.0f;
            this.c12 = 0.0f;
            this.c13 = 0.0f;
            this.c21 = 0.0f;
            this.c22 = 1.0f;
            this.c23 = 0.0f;
            this.c31 = 0.0f;
            this.c32 = 0.0f;
            this.c33 = 1.0f;
        }

        /// <summary>
        /// The arguments follow PDF order: a, b, c and d fill the linear part, and e and f fill the
        /// translation row.
        /// </summary>
        public TextMatrix(float a, float b, float c, float d, float e, float f)
        {
            this.c11 = a;
            this.c12 = b;
            this.c13 = 0.0f;
            this.c21 = c;
            this.c22 = d;
            this.c23 = 0.0f;
            this.c31 = e;
            this.c32 = f;
            this.c33 = 1.0f;
        }

        /// <summary>
        /// A pure translation by tx and ty.
        /// </summary>
        public TextMatrix(float tx, float ty)
        {
            this.c11 = 1.0f;
            this.c12 = 0.0f;
            this.c13 = 0.0f;
            this.c21 = 0.0f;
            this.c22 = 1.0f;
            this.c23 = 0.0f;
            this.c31 = tx;
            this.c32 = ty;
            this.c33 = 1.0f;
        }

        /// <summary>
        /// Returns the product of this and tm as a new matrix, leaving both unchanged. Order
        /// matters: A.Multiply(B) applies A first and then B to a row vector. For example,
        /// translation (2,3) multiplied by scale (2,0,0,2,0,0) sends the origin to (4,6), because
        /// c31 = 2·2 = 4 and c32 = 3·2 = 6.
        /// </summary>
        public TextMatrix Multiply(TextMatrix tm)
        {
            TextMatrix newTM = new TextMatrix
            {
                c11 = this.c11 * tm.c11 + this.c12 * tm.c21 + this.c13 * tm.c31,
                c12 = this.c11 * tm.c12 + this.c12 * tm.c22 + this.c13 * tm.c32,
                c13 = this.c11 * tm.c13 + this.c12 * tm.c23 + this.c13 * tm.c33,
                c21 = this.c21 * tm.c11 + this.c22 * tm.c21 + this.c23 * tm.c31,
                c22 = this.c21 * tm.c12 + this.c22 * tm.c22 + this.c23 * tm.c32,
                c23 = this.c21 * tm.c13 + this.c22 * tm.c23 + this.c23 * tm.c33,
                c31 = this.c31 * tm.c11 + this.c32 * tm.c21 + this.c33 * tm.c31,
                c32 = this.c31 * tm.c12 + this.c32 * tm.c22 + this.c33 * tm.c32,
                c33 = this.c31 * tm.c13 + this.c32 * tm.c23 + this.c33 * tm.c33
            };

            return newTM;
        }
    }
}
