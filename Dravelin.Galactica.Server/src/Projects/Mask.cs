/*
 * Holds up to 32 on/off flags as the bits of one unsigned value, with flag n stored in bit n.
 * SetAllFlags and AllFlagsEnabled treat the low count bits as the full set, e.g. count 3 means
 * binary 111, which is 7.
 */
using System;

namespace Dravelin.Galactica.Server.Projects
{
    [Serializable]
    struct Mask
    {
        public static byte FlagCount = 32;

        public uint Value;

        public bool FlagEnabled(byte flag)
        {
            return (Value & (1 << flag)) != 0;
        }

        public void SetFlagEnabled(byte flag, bool value)
        {
            if (value)
                Value |= (1u << flag);
            else
                Value &= ~(1u << flag);
        }

        public void SetAllFlags(bool enabled, int count)
        {
            Value = (enabled) ? uint.MaxValue >> (FlagCount - count) : 0;
        }
        
        public bool AllFlagsEnabled(int count)
        {
            return Value == uint.MaxValue >> (FlagCount - count);
        }
    }
}
