/*
 * Stores a signed number as a scaled 32-bit int, with the whole part above
 * PlatformConstants.SHIFT_BITS and the fraction in the low bits, and converts it to and from int,
 * float and string. Arithmetic works on the raw num. An int operand is shifted into position, a
 * float operand is scaled by ONE_VALUE, and two FixedPoint values combine raw, with a rescale
 * after multiply and divide.
 */
using System;


namespace DateLensApp
{
    public struct FixedPoint
    {
        public FixedPoint(int i)
        {
            num = (i << PlatformConstants.SHIFT_BITS);
        }

        public FixedPoint(float f)
        {
            int i = (int)Math.Floor(f);
            // Flooring keeps the stored fraction non-negative. With 8 shift bits and ONE_VALUE
            // 256, -1.25 becomes (-2 << 8) + 0.75 × 256 = -512 + 192 = -320, and -320 / 256 reads
            // back as -1.25.
            num = (i << PlatformConstants.SHIFT_BITS) + (int)((f - i) * PlatformConstants.ONE_VALUE);
        }

        public float Value
        {
            get
            {
                return num / (float)PlatformConstants.ONE_VALUE;
            }
        }

        public int IntPart
        {
            get
            {
                // The arithmetic shift floors, so -1.25 gives -2, not the -1 that casting the
                // float would give.
                return num >> PlatformConstants.SHIFT_BITS;
            }
        }

        public float FloatPart
        {
            get
            {
                // Masking with ONE_VALUE - 1 isolates the low bits only when ONE_VALUE is 1 <<
                // SHIFT_BITS; the result lies in [0, 1), for example 0.75 for -1.25.
                return ((num & (PlatformConstants.ONE_VALUE - 1)) /
                    (float)PlatformConstants.ONE_VALUE);
            }
        }

        public static implicit operator
            FixedPoint(int i)
        {
            return new FixedPoint(i);
        }

        public static implicit operator
            FixedPoint(float f)
        {
            return new FixedPoint(f);
        }

        public static implicit operator float(FixedPoint fp)
        {
            return fp.num / (float)PlatformConstants.ONE_VALUE;
        }

        public static explicit operator int(FixedPoint fp)
        {
            return fp.num >> PlatformConstants.SHIFT_BITS;
        }

        public static implicit operator string (FixedPoint fp)
        {
            return ((float)fp).ToString();
        }

        public override string ToString()
        {
            // Goes through the implicit string operator, so the text is the formatted float value.
            return (string)this;
        }

        // plus
        public static FixedPoint operator +(FixedPoint fp, int i)
        {
            // fp is a copy of the struct, so changing its num here leaves the caller's operand
            // untouched.
            fp.num = fp.num + (i << PlatformConstants.SHIFT_BITS);
            return fp;
        }

        public static FixedPoint operator +(FixedPoint fp, float f)
        {
            // The float is scaled to raw units, and the cast truncates the sum toward zero.
            fp.num = (int)(fp.num + f * PlatformConstants.ONE_VALUE);
            return fp;
        }

        public static FixedPoint operator +(FixedPoint fp1, FixedPoint fp2)
        {
            fp1.num = fp1.num + fp2.num;
            return fp1;
        }

        // minus
        public static FixedPoint operator -(FixedPoint fp, int i)
        {
            fp.num = fp.num - (i << PlatformConstants.SHIFT_BITS);
            return fp;
        }

        public static FixedPoint operator -(FixedPoint fp, float f)
        {
            fp.num = (int)(fp.num - f * PlatformConstants.ONE_VALUE);
            return fp;
        }

        public static FixedPoint operator -(FixedPoint fp1, FixedPoint fp2)
        {
            fp1.num = fp1.num - fp2.num;
            return fp1;
        }

        // times
        public static FixedPoint operator *(FixedPoint fp, int i)
        {
            // Only one side carries the scale, so an int factor multiplies num with no shift.
            fp.num = fp.num * i;
            return fp;
        }

        public static FixedPoint operator *(FixedPoint fp, float f)
        {
            fp.num = (int)(fp.num * f);
            return fp;
        }


        public static FixedPoint operator *(FixedPoint fp1, FixedPoint fp2)
        {
            // The raw product carries the scale twice, and the shift removes one copy. The product
            // is formed as a 32-bit int before the shift, so it must fit in int.
            fp1.num = (fp1.num * fp2.num) >> PlatformConstants.SHIFT_BITS;
            return fp1;
        }

        // divide
        public static FixedPoint operator /(FixedPoint fp, int i)
        {
            // Integer division truncates toward zero and throws DivideByZeroException when i is 0.
            fp.num = fp.num / i;
            return fp;
        }

        public static FixedPoint operator /(FixedPoint fp, float f)
        {
            fp.num = (int)(fp.num / f);
            return fp;
        }

        public static FixedPoint operator /(FixedPoint fp1, FixedPoint fp2)
        {
            // The dividend is shifted up first so the quotient keeps one scale factor. The shifted
            // value must fit in int, and a zero fp2 throws DivideByZeroException.
            fp1.num = (fp1.num << PlatformConstants.SHIFT_BITS) / fp2.num;
            return fp1;
        }

        /// <summary>
        /// Raw scaled value; default(FixedPoint) reads as 0.
        /// </summary>
        private int num;
    }
}
