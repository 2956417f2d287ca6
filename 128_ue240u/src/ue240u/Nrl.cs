/*
 * Implements ISALPHABETIC. It returns 1 only when the argument's text is non-empty and every
 * character passes char.IsLetter, and 0 otherwise, including when the text is null.
 */
using System;

namespace ue240u
{
    internal class Nrl : Clr
    {
        public Nrl()
            : base("ISALPHABETIC", 11, 1, 1)
        {
        }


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
                // IsLetter accepts letters of any script, so accented and non-Latin letters count,
                // while digits and spaces do not.
                if (!char.IsLetter(value[i]))
                {
                    return (0);
                }
            }

            return (1);
        }
    }
}
