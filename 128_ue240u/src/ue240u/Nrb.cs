using System;

namespace ue240u
{
    internal class Nrb : Clr
    {

        public Nrb()
            : base("ISALPHANUMERIC", 11, 1, 1)
        {
        }


        /// <summary>
        /// Like Nrl but also accepts digits; returns 1 only for a non-empty all-letter-or-digit value.
        /// </summary>
        public override Object Sh(CNH context, Object[] args)
        {
            n(args);
            String value = K.SM(args[0], null);

            if (value == null || value.Length == 0)
            {
                return (0);
            }

            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsLetterOrDigit(value[i]))
                {
                    return (0);
                }
            }

            return (1);
        }
    }
}
