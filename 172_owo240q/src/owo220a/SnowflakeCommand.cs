using System.Data.Common;
using owo2343;
using owo4d9;
using yqN;

namespace owo220a
{
    /// <summary>
    /// <para>Snowflake file command.</para>
    /// </summary>
    internal abstract class SnowflakeCommand : XLm
    {
        // Default Constructor
        public SnowflakeCommand(pU c) : base(c)
        {
        }

        /// <summary>
        /// Removes single quotes from a name in the command.
        /// </summary>
        /// <param name="c">the quoted name.</param>
        /// <returns>the name without the single quotes.</returns>
        public string Unquote(string c)
        {
            if (IF.Uq(c))
            {
                return c;
            }

            char d = '\'';
            if (c[0] == d && c[c.Length - 1] == d)
            {
                return VCm.t(c, 1, c.Length - 1);
            }

            return c;
        }

        public abstract override void Jf(XLh c);

        public abstract override object WK();

        public abstract string GetStage();

        public abstract string GetCommandText();
    }
}
