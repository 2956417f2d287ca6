/*
 * Sealed subclass of Fy that adds no members beyond its constructor.
 */
using System.Runtime.CompilerServices;

namespace App.Models
{
    internal sealed class TaggedValue : Fy
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public TaggedValue(int num, string locale) : base(num, locale) { }
    }
}
