/*
 * Declares two sealed classes that differ only in name; each forwards a numeric code and a
 * message, and optionally an inner exception, unchanged to the same base constructors.
 */
using System;

namespace rvp220H
{
    internal sealed class DataFileException : to
    {
        internal DataFileException(int code, string message) : base(code, message)
        {
        }

        /// <summary>
        /// This overload also passes along the exception that caused this one.
        /// </summary>
        internal DataFileException(Exception innerException, int code, string message) : base(innerException, code, message)
        {
        }
    }

    internal sealed class CsvException : to
    {
        internal CsvException(int code, string message) : base(code, message)
        {
        }

        internal CsvException(Exception innerException, int code, string message) : base(innerException, code, message)
        {
        }
    }
}
