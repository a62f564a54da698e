/*
 * Holds one value in several forms at once: text, int, short, sbyte, long, double and DateTime.
 * Constructors fill these forms, and the implicit conversions from string, numbers and bool call
 * them. The string constructor parses each form on its own and stores a sentinel when parsing
 * fails. The numeric constructors convert from the given value; the integer ones read it as
 * DateTime ticks and the double one as an OLE Automation date.
 */
using System;

namespace IxroRa.Lanravia.PelraLor
{
    public class LanraviaDataValue
    {
        #region Constructor

        /// <summary>
        /// Each TryParse uses the current culture. A failed parse gives MinValue for the integer
        /// types and NaN for Double, and DateTime keeps its default. Example: "300" gives 300 for
        /// Integer, Short and Long but -128 for SByte, since 300 is outside the sbyte range.
        /// </summary>
        internal LanraviaDataValue(string text)
        {
            Text = text;

            if(Int32.TryParse(text, out int i))
                Integer = i;
            else
                Integer = Int32.MinValue;

            if(double.TryParse(text, out double d))
                Double = d;
            else
                Double = Double.NaN;

            if(Int16.TryParse(text, out Int16 shortVal))
                Short = shortVal;
            else
                Short = Int16.MinValue;

            SByte = SByte.TryParse(text, out SByte sbyteVal) ? sbyteVal : SByte.MinValue;

            if(Int64.TryParse(text, out Int64 intToLong))
                Long = intToLong;
            else
                Long = Int64.MinValue;

            if(DateTime.TryParse(text, out DateTime dt))
                DateTime = dt;

        }

        internal LanraviaDataValue(Int32 value)
        {
            Text = value.ToString();
            Integer = value;
            Double = value;
            Short = (short)value;
            SByte = (sbyte)value;
            Long = value;
            // DateTime.MinValue.Ticks is zero, so a negative value leaves DateTime at its default;
            // a non-negative one is read as ticks, not as a day number.
            if (value >= DateTime.MinValue.Ticks && value <= DateTime.MaxValue.Ticks)
            {
                DateTime = new DateTime(value);
            }
        }

        internal LanraviaDataValue(Int16 value)
        {
            Text = value.ToString();
            Integer = value;
            Double = value;
            Short = value;
            Long = value;
            SByte = (sbyte)value;
            if (value >= DateTime.MinValue.Ticks && value <= DateTime.MaxValue.Ticks)
            {
                DateTime = new DateTime(value);
            }
        }

        internal LanraviaDataValue(Int64 value)
        {
            Text = value.ToString();
            Integer = (int)value;            
            Double = value;            
            Short = (short) value;
            Long = value;
            SByte = (sbyte) value;
            if (value >= DateTime.MinValue.Ticks && value <= DateTime.MaxValue.Ticks)
            {
                DateTime = new DateTime(value);
            }
        }

        internal LanraviaDataValue(SByte value)
        {
            Text = value.ToString();
            Integer = value;
            Double = value;
            Short = value;
            Long = value;
            SByte = value;
            if (value >= DateTime.MinValue.Ticks && value <= DateTime.MaxValue.Ticks)
            {
                DateTime = new DateTime(value);
            }
        }

        internal LanraviaDataValue(double value)
        {
            Text = value.ToString("g");
            // Math.Round uses round-half-to-even by default, so 2.5 becomes 2 and 3.5 becomes 4 in
            // each integer field.
            Integer = (Int32) Math.Round(value);
            Long = (long) Math.Round(value);
            SByte = (sbyte) Math.Round(value);
            Short = (Int16)Math.Round(value);
            Double = value;
            // Values from zero up to the largest OLE Automation date are read as days from that
            // epoch; anything else, NaN included since its comparisons are false, gives
            // DateTime.MinValue.
            if (value >= 0 && value < DateTime.MaxValue.ToOADate())
            {
                DateTime = DateTime.FromOADate(value);
            }
            else
            {
                DateTime = DateTime.MinValue;
            }
        }

        #endregion

        #region Implicit Conversion Operators

        public static implicit operator LanraviaDataValue(String value)
        {
            return new LanraviaDataValue(value); 
        }

        public static implicit operator LanraviaDataValue(Int32 value)
        {
            return new LanraviaDataValue(value);
        }

        public static implicit operator LanraviaDataValue(Int64 value)
        {
            return new LanraviaDataValue(value);
        }

        public static implicit operator LanraviaDataValue(Int16 value)
        {
            return new LanraviaDataValue(value);
        }

        public static implicit operator LanraviaDataValue(SByte value)
        {
            return new LanraviaDataValue(value);
        }

        public static implicit operator LanraviaDataValue(double value)
        {
            return new LanraviaDataValue(value);
        }

        public static implicit operator LanraviaDataValue(bool value)
        {
            // Booleans go through the Int32 constructor, so their Text is "1" or "0".
            return new LanraviaDataValue(value ? 1 : 0);
        }

        #endregion

        #region Properties

        internal DateTime DateTime { get; set; }
        internal Double Double { get; set; }
        internal Int32 Integer { get; set; }
        internal Int16 Short { get; set; }
        internal Int64 Long { get; set; }
        internal SByte SByte { get; set; }
        internal String Text { get; set; }

        #endregion
    }
}
