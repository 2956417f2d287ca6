/*
 * Returns every value unchanged; the options are ignored.
 */
using System;

namespace DataProvider
{
    internal sealed class PassThroughConverter : ValueConverter
    {
        public object Convert(object value, QueryOptions options)
        {
            return value;
        }
    }
}
