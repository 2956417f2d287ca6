using System.Text;

namespace ConnectionProperties
{
    /// <summary>
    /// Public, unlike most contracts here, which have no modifier and so default to internal.
    /// </summary>
    public interface IValueConverter
    {
        /// <summary>
        /// Every conversion takes a fallback of the target type as its last argument. ConvertBytes
        /// also takes the Encoding to use.
        /// </summary>
        string ConvertString(object value , string defaultValue);
        long ConvertInt64(object value , long defaultValue);
        int ConvertInt32(object value , int defaultValue);
        short ConvertInt16(object value , short defaultValue);
        byte ConvertByte(object value , byte defaultValue);
        byte[] ConvertBytes(object value , Encoding encoding , byte[] defaultValue);
        bool ConvertBool(object value , bool defaultValue);
        double ConvertDouble(object value , double defaultValue);
        float ConvertSingle(object value , float defaultValue);
        decimal ConvertDecimal(object value , decimal defaultValue);
        DecimalRange ConvertRange(object value , DecimalRange defaultValue);
        /// <summary>
        /// ConvertObject is the one conversion that names both the source and the target type as
        /// int codes.
        /// </summary>
        object ConvertObject(object value , int sourceType , int targetType , object defaultValue);
    }
}
