/*
 * Pairs a parameter index with a value stored as an object, exposes that value as an int for
 * framing, and orders parameters by index so a NanoMicParameters list can sort and group them.
 */
using System;
using System.Collections.Generic;

namespace CommunicationLayer.DalteTix
{
    public class NanoMicParameter : System.Collections.Generic.IComparer<NanoMicParameter>, IComparable<NanoMicParameter>
    {
        private int _Index;
        private object _Value;
        public int Index
        {
            get
            {
                return _Index;
            }
        }
        public string Description
        {
            get
            {
                // Casts the index to NanoMic_Parameters and returns the member name, or the number
                // itself if no member has that value.
                var f = (NanoMic_Parameters)_Index;
                return f.ToString();
            }
        }
        public int ValueAsInt
        {
            get
            {
                // Convert.ToInt32 rounds a stored double to the nearest int, with ties going to
                // the even number, so 2.5 becomes 2 and 3.5 becomes 4.
                return Convert.ToInt32(_Value);
            }
        }

        public NanoMicParameter(int index, int Value)
        {
            _Index = index;
            _Value = Value;
        }
        public NanoMicParameter(int index, uint Value)
        {
            _Index = index;
            // Convert.ToInt32 throws OverflowException for a uint above int.MaxValue, so
            // construction fails for such a value.
            _Value = Convert.ToInt32(Value);
        }
        public NanoMicParameter(int index, double Value)
        {
            _Index = index;
            _Value = Value;
        }
        public NanoMicParameter(int index, byte Value)
        {
            _Index = index;
            int x = 0;
            // Widens the byte to an int in 0 to 255, so ValueAsInt reads it as an int.
            _Value = x | Value;
        }

        public void SetValue(int val)
        {
            _Value = val;
        }



        /// <summary>
        /// Orders by Index only, with null before any parameter; CompareTo delegates here, and
        /// List.Sort uses that.
        /// </summary>
        public int Compare(NanoMicParameter x, NanoMicParameter y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    return x._Index.CompareTo(y._Index);
                }
            }
        }

        public int CompareTo(NanoMicParameter other)
        {
            return Compare(this, other);
        }
    }
}
