/*
 * Turns a named query function and its positional arguments into a writer fragment. vMF.b maps
 * only the name "TEXT" to vMa and returns null for any other name, so callers must handle null.
 * vMa writes a "$text" field whose sub-fields follow argument order: $search, $language,
 * $caseSensitive, then $diacriticSensitive. Arguments past the fourth are ignored, and each value
 * is read through su().a("").
 */
namespace dgp230B
{
    internal abstract class vMQ
    {
        /// <summary>
        /// Positional arguments, read by index in gN.
        /// </summary>
        protected internal readonly PTk<PTX> k;

        protected internal vMQ(PTk<PTX> arguments)
        {
            this.k = arguments;
        }
        internal abstract void gN(vsH writer);
    }

    internal sealed class vMa : vMQ
    {
        public vMa(PTk<PTX> arguments) : base(arguments) { }

        internal override void gN(vsH writer)
        {
            writer.c("$text", 3);

            // Each field needs one more argument than the last. Two arguments, for example, give
            // only $search and $language.
            if (this.k.m() > 0)
            {
                writer.c("$search", 2);
                writer.W(this.k.f(0).su().a(""));
                writer.v();
            }

            if (this.k.m() > 1)
            {
                writer.c("$language", 2);
                writer.W(this.k.f(1).su().a(""));
                writer.v();
            }

            if (this.k.m() > 2)
            {
                writer.c("$caseSensitive", 8);
                writer.W(this.k.f(2).su().a(""));
                writer.v();
            }

            if (this.k.m() > 3)
            {
                writer.c("$diacriticSensitive", 8);
                writer.W(this.k.f(3).su().a(""));
                writer.v();
            }

            writer.v();
        }
    }

    internal sealed class vMF
    {
        internal static vMQ b(string functionName, PTk<PTX> arguments)
        {
            vMQ function;

            if (Ga.uQ("TEXT", functionName))
            {
                function = new vMa(arguments);
            }
            else
            {
                function = null;
            }

            return function;
        }
    }
}
