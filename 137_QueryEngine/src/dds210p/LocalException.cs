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
    /// Represents a local exception.
    /// </summary>
    internal class LocalException : lDD
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalException"/> class.
        /// </summary>
        public LocalException() : base(0)
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalException"/> class with a specified error code and message.
        /// </summary>
        /// <param name="code">The error code associated with the exception.</param>
        /// <param name="message">A descriptive message providing additional context about the exception.</param>
        public LocalException(int code, string message) : base(code, message)
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that describes the exception. This message will be passed to the base class.</param>
        public LocalException(string message) : base(message)
        {

        }
    }
}
