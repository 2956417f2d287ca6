using System;
using System.Runtime.CompilerServices;

namespace Microsoft.EntityFrameworkCore
{
    /// <summary>
    /// Specifies extended database options.
    /// </summary>
    public static class OptionsExtensions
    {
        /// <summary>
        /// Never assigned here, so its value stays false.
        /// </summary>
        public static readonly Boolean USESBYTE;
    }
}
