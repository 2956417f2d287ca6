/*
 * Reads floating-point values whose width is set by a precision code given at construction: code 1
 * reads single-precision floats and code 2 reads doubles. GetValue and GetValueAt return the boxed
 * number. The typed getters GetSingle and GetDouble each accept only their own code.
 */
using System;

namespace BigQueryConnector
{
//------------------------------------------------------------------------
// floating point
//------------------------------------------------------------------------
internal sealed class FloatVector : FixedWidthVector
{
    private short precision;

    public FloatVector(FieldEntry entry, short floatPrecision) : base(entry)
    {
        precision = floatPrecision;
    }

    public override object GetValueAt(int index)
    {
        object value;
        // Any code other than 1 or 2, such as 0, throws NotImplementedException here, even though
        // TypeLayout gives code 0 a 16-bit buffer.
        switch (precision)
        {
        case 1:
// single
                {
                    value = DataBuffer.ReadFloat(index);
                    break;
                }
        case 2:
// double
                {
                    value = DataBuffer.ReadDouble(index);
                    break;
                }
        default:
                {
                    throw new NotImplementedException("Unsupported FLOAT precision width: " + precision);
                }
        }
        return value;
    }

    public override float GetSingle(int index)
    {
        float value;
        bool other = !(precision == 1);
        if (!other)
        {
            value = DataBuffer.ReadFloat(index);
        }
        else
        {
            throw new NotImplementedException("Unsupported FLOAT precision width: " + precision);
        }
        return value;
    }

    /// <summary>
    /// A single-precision column read through GetDouble throws instead of widening, so callers must
    /// choose the getter that matches the precision.
    /// </summary>
    public override double GetDouble(int index)
    {
        double value;
        bool other = !(precision == 2);
        if (!other)
        {
            value = DataBuffer.ReadDouble(index);
        }
        else
        {
            throw new NotImplementedException("Unsupported FLOAT precision width: " + precision);
        }
        return value;
    }

    public override object GetValue(int index)
    {
        object value = GetValueAt(index);
        return value;
    }
}
}
