/*
 * Parses a $ref string into a format (internal, external or file), a full raw reference and a
 * simplified reference. The constructor classifies the input, adds the RefType's prefix to short
 * internal names, and then derives the simple form from that raw text.
 */
using System;

namespace fn220P
{
    internal class GenericRef
    {
        /// <summary>The format.</summary>
        private Igy format;

        /// <summary>The reference base.</summary>
        private RefType refType;

        /// <summary>The raw.</summary>
        private string raw;

        /// <summary>The value.</summary>
        private string simpleRef;

        public GenericRef()
        {
        }

        /// <summary>
        /// reference must not be null, since StartsWith is called on it. Example: with
        /// RefType.Definition, "Pet" is classed Internal and stored raw as "#/definitions/Pet",
        /// while "#/definitions/Pet" is kept unchanged.
        /// </summary>
        public GenericRef(RefType refType, string reference)
        {
            this.format = ComputeRefFormat(reference);
            this.refType = refType;
            if (this.format == Igy.Internal && !reference.StartsWith("#/"))
            {
                raw = refType.GetInternalPrefix() + reference;
            }
            else
            {
                raw = reference;
            }

            simpleRef = ComputeSimpleRef(raw, this.format, refType);
        }

        /// <summary>Raw.</summary>
        /// <returns>the string</returns>
        public string GetRef()
        {
            string result = raw;
            return result;
        }

        /// <summary>Value.</summary>
        /// <returns>the string</returns>
        public string GetSimpleRef()
        {
            string result = simpleRef;
            return result;
        }

        private static string ComputeSimpleRef(string reference, Igy format, RefType refType)
        {
            string result = reference;
            // Only internal references go to ktq.Rf with the prefix length; external and file
            // references come back unchanged.
            if (format == Igy.Internal)
            {
                string prefix = refType.GetInternalPrefix();
                result = ktq.Rf(reference, prefix.Length);
            }

            string simple = result;
            return simple;
        }

        /// <summary>
        /// Checks run in order: "http" gives External (so "https" does too), "#/" gives Internal,
        /// and a leading "." or "/" gives File. Anything else, such as a bare name, defaults to
        /// Internal.
        /// </summary>
        private static Igy ComputeRefFormat(string reference)
        {
            Igy result = Igy.Internal;
            if (reference.StartsWith("http"))
            {
                result = Igy.External;
            }
            else
            {
                if (reference.StartsWith("#/"))
                {
                    result = Igy.Internal;
                }
                else
                {
                    if (reference.StartsWith(".") || reference.StartsWith("/"))
                    {
                        result = Igy.File;
                    }
                }
            }

            Igy computed = result;
            return computed;
        }
    }
}
