using System.Data.Common;
using System.Runtime.CompilerServices;

using dsc210p;
using dds210p;
using jsonp210p;


using System.Dynamic;
using ddsEnums210p;

using ddsDataAdapters210p;

namespace dds210p
{
    /// <summary>
    /// Represents an exception that occurs during fetcher operations.
    /// </summary>
    internal class FetchException : lDD
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FetchException"/> class with a specified error code and message.
        /// </summary>
        /// <param name="code">The error code representing the specific failure condition.</param>
        /// <param name="message">A detailed message describing the exception.</param>
        public FetchException(int code, string message) : base(code, message)
        {

        }
    }
}
