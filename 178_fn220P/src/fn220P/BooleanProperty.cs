/*
 * Boolean property with type "boolean" that parses string examples and string defaults into real
 * booleans.
 */
using System;

namespace fn220P
{
    internal class BooleanProperty : AbstractProperty, Iuz
    {
        protected internal bool defaultValue;

        public BooleanProperty()
        {
            this.type = "boolean";
        }

        /// <summary>
        /// bool.Parse accepts "true" or "false" in any letter case, with surrounding whitespace;
        /// any other string, such as "1", throws FormatException here.
        /// </summary>
        public void wD(object value)
        {
            if (value is string)
            {
                example = bool.Parse((string)value);
            }
            else
            {
                example = value;
            }
        }

        /// <summary>
        /// Null or unparsable input leaves the default unchanged because parse errors are
        /// swallowed; for example "TRUE" sets true, and "yes" does nothing.
        /// </summary>
        public BooleanProperty WithDefault(string value)
        {
            if (value != null)
            {
                try
                {
                    SetDefault(bool.Parse(value));
                }
                catch (System.Exception)
                {
                }
            }

            BooleanProperty result = this;
            return result;
        }

        public void wV(string value)
        {
            WithDefault(value);
        }

        public void SetDefault(bool value)
        {
            this.defaultValue = value;
        }
    }
}
