/*
 * Left-justifies the attribute value by padding it on the right to the width in the first
 * parameter, using an optional fill character from the second. Jh does the work and fz returns its
 * rsb:info description; Just has no members and behaves as LJust.
 */
using System;

namespace valritec
{
    class LJust : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            if (parameters.Length < 1)
                throw new Amy(Any.Ql(this), "You must set at least one parameter.");

            char character = ' ';
            // Only the first character of the second parameter is used, so "*-" pads with '*'.
            if (parameters.Length > 1)
                character = parameters[1][0];

            int width = Any.kw(parameters[0], 0);
            // Example: "ab" at width 5 with '*' needs 3 padding characters and gives "ab***". A
            // width at or below the value's length returns the value unchanged.
            if (value.Length < width)
            {
                int difference = width - value.Length;

                string padding = "";
                for (int index = 0; index < difference; index++)
                {
                    padding += character.ToString();
                }

                return value + padding;

            }
            else return value;
        }
    }

    class Just : LJust
    {
    }
}
