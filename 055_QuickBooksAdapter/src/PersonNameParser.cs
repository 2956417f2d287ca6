/*
 * Splits a free-form person name into salutation, first, middle and last parts. Parse resets the
 * state and calls SplitName. SplitName reads words into a given-name list and, when a comma is
 * present, fills a surname list from the part before the comma. AssignParts then decides which
 * words go where. A disallowed character or an empty word ends the parse with the whole input kept
 * as the first name and false returned. Results stay in the fields until the next Parse call.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class PersonNameParser
    {
        private string firstName;
        private string middleName;
        private string lastName;
        private string salutation;
        private string originalInput;

        public PersonNameParser()
        {
            this.firstName = "";
            this.middleName = "";
            this.lastName = "";
            this.salutation = "";
            this.originalInput = "";
        }

        public string GetFirstName() => 
            this.firstName;

        public string GetMiddleName() => 
            this.middleName;

        public string GetLastName() => 
            this.lastName;

        public string GetSalutation() => 
            this.salutation;

        public string GetOriginalInput() => 
            this.originalInput;

        /// <summary>
        /// Returns how many characters of a leading salutation to take, including one trailing
        /// period or space. "mrs" is tried before "mr" because "mr" is its prefix. Padding the
        /// lowered text with spaces keeps the lookahead inside the string. "Dr. Jane" gives 3, and
        /// "Drake" gives 0 because the match must be followed by a period or space.
        /// </summary>
        private int GetSalutationLength(string text, int start)
        {
            int length = 0;
            string lower = text.ToLower() + "     ";
            if (StringUtil.Substring(lower, start, start + 3).Equals("mrs"))
            {
                length = 3;
            }
            else if (StringUtil.Substring(lower, start, start + 2).Equals("mr"))
            {
                length = 2;
            }
            else if (StringUtil.Substring(lower, start, start + 2).Equals("ms"))
            {
                length = 2;
            }
            else if (StringUtil.Substring(lower, start, start + 2).Equals("dr"))
            {
                length = 2;
            }
            else if (StringUtil.Substring(lower, start, start + 4).Equals("miss"))
            {
                length = 4;
            }
            if (length > 0)
            {
                if ((lower[start + length] == '.') || (lower[start + length] == ' '))
                {
                    length++;
                }
                else
                {
                    length = 0;
                }
            }
            // A match at the very end picks up a padding space, so the length is capped at the
            // real text length left after the start.
            if ((length > 0) && (length > (text.Length - start)))
            {
                length = text.Length - start;
            }
            return length;
        }

        /// <summary>
        /// Allows letters A to Z in either case, hyphen, period and comma. Digits, apostrophes and
        /// accented letters make GetWordLength throw.
        /// </summary>
        private bool IsNameChar(char c) => 
            (((c != '-') && ((c < 'a') || (c > 'z'))) && (((c < 'A') || (c > 'Z')) && ((c != '.') && (c != ',')))) ? false : true;

        /// <summary>
        /// Counts characters up to the next space or the end of the text, throwing on any character
        /// that IsNameChar rejects.
        /// </summary>
        private int GetWordLength(string text, int start)
        {
            int length = 0;
            while (start < text.Length)
            {
                if (text[start] == ' ')
                {
                    return length;
                }
                if (!this.IsNameChar(text[start]))
                {
                    throw new NameParseException();
                }
                length++;
                start++;
            }
            return length;
        }

        private int CountSpaces(string text, int start)
        {
            int count = 0;
            while (start < text.Length)
            {
                if (text[start] != ' ')
                {
                    return count;
                }
                count++;
                start++;
            }
            return count;
        }

        /// <summary>
        /// The first word is required, so empty text or text starting with a space throws. Later
        /// words are read until the end of the text yields a zero-length word.
        /// </summary>
        private void ReadWords(string text, int start, NameTokenList tokens)
        {
            int length = this.GetWordLength(text, start);
            if (length == 0)
            {
                throw new NameParseException();
            }
            tokens.Add(StringUtil.Substring(text, start, start + length));
            start += length;
            do
            {
                start += this.CountSpaces(text, start);
                length = this.GetWordLength(text, start);
                if (length > 0)
                {
                    tokens.Add(StringUtil.Substring(text, start, start + length));
                    start += length;
                }
            }
            while (length > 0);
        }

        /// <summary>
        /// A salutation, if found, is taken with its trailing period or space, and the spaces after
        /// it are skipped before words are read.
        /// </summary>
        private void ReadSalutationAndWords(string text, int start, NameTokenList tokens)
        {
            int length = this.GetSalutationLength(text, start);
            if (length > 0)
            {
                this.salutation = StringUtil.Substring(text, start, start + length);
                start += length;
                start += this.CountSpaces(text, start);
            }
            this.ReadWords(text, start, tokens);
        }

        /// <summary>
        /// With a comma, the part before it supplies surnames and the part after it supplies given
        /// names. The start offset is counted on the full text at the same position, so it lines up
        /// with the substring. "Doe, Jane" gives surname "Doe" and given name "Jane".
        /// </summary>
        private void SplitName(string text, NameTokenList givenNames, NameTokenList surnames)
        {
            text = text.Trim();
            int commaIndex = text.IndexOf(',');
            if (commaIndex == -1)
            {
                this.ReadSalutationAndWords(text, 0, givenNames);
            }
            else
            {
                this.ReadWords(StringUtil.Substring(text, 0, commaIndex), 0, surnames);
                this.ReadSalutationAndWords(StringUtil.SubstringFrom(text, commaIndex + 1), this.CountSpaces(text, commaIndex + 1), givenNames);
            }
        }

        /// <summary>
        /// True for a single name character or one followed by a period, so "J" and "J." count but
        /// "Jo" does not.
        /// </summary>
        private bool IsInitial(string word)
        {
            if (word.Length > 2)
            {
                return false;
            }
            if (word.Length == 0)
            {
                return false;
            }
            if (word.Length == 1)
            {
                return this.IsNameChar(word[0]);
            }
            return (this.IsNameChar(word[0]) && (word[1] == '.'));
        }

        /// <summary>
        /// In the comma form, all surnames join into the last name. A trailing initial among two or
        /// more given words becomes the middle name, so "Doe, Jane Q." gives first "Jane", middle
        /// "Q." and last "Doe".
        /// </summary>
        private void AssignParts(NameTokenList givenNames, NameTokenList surnames)
        {
            this.firstName = "";
            this.middleName = "";
            this.lastName = "";
            if (surnames.TokenCount > 0)
            {
                this.lastName = surnames.JoinTokens(0, surnames.TokenCount - 1);
                if ((givenNames.TokenCount > 1) && this.IsInitial(givenNames.Tokens[givenNames.TokenCount - 1]))
                {
                    this.middleName = givenNames.Tokens[givenNames.TokenCount - 1];
                    this.firstName = givenNames.JoinTokens(0, givenNames.TokenCount - 2);
                    return;
                }
                this.firstName = givenNames.JoinTokens(0, givenNames.TokenCount - 1);
            }
            else if (givenNames.TokenCount > 2)
            {
                // Searches back from the second-to-last word down to index 1 for an initial; words
                // before it form the first name and words after it form the last name. "Mary Ann
                // B. Lee Jones" gives first "Mary Ann", middle "B." and last "Lee Jones". A
                // leading initial is never taken as the middle name.
                int index = givenNames.TokenCount - 2;
                bool found = false;
                while (!found && (index > 0))
                {
                    if (this.IsInitial(givenNames.Tokens[index]))
                    {
                        found = true;
                    }
                    else
                    {
                        index--;
                    }
                }
                if (found)
                {
                    this.middleName = givenNames.Tokens[index];
                    this.firstName = givenNames.JoinTokens(0, index - 1);
                    this.lastName = givenNames.JoinTokens(index + 1, givenNames.TokenCount - 1);
                }
                else
                {
                    // Without an initial, the final word is the last name and the rest form the
                    // first name.
                    this.lastName = givenNames.Tokens[givenNames.TokenCount - 1];
                    this.firstName = givenNames.JoinTokens(0, givenNames.TokenCount - 2);
                }
            }
            else if (givenNames.TokenCount == 2)
            {
                this.lastName = givenNames.Tokens[1];
                this.firstName = givenNames.Tokens[0];
            }
            else if (givenNames.TokenCount == 1)
            {
                // A lone word is a last name after a salutation, as in "Dr. Smith", and a first
                // name otherwise.
                if (this.salutation.Equals(""))
                {
                    this.firstName = givenNames.Tokens[0];
                }
                else
                {
                    this.lastName = givenNames.Tokens[0];
                }
            }
        }

        public bool Parse(string name)
        {
            try
            {
                this.originalInput = name;
                // Cleared here because ReadSalutationAndWords only writes the salutation on a
                // match.
                this.salutation = "";
                NameTokenList givenNames = new NameTokenList();
                NameTokenList surnames = new NameTokenList();
                this.SplitName(name, givenNames, surnames);
                this.AssignParts(givenNames, surnames);
            }
            catch (NameParseException)
            {
                // On failure the input goes into firstName unchanged, and the other parts are
                // cleared, including any salutation set before the failure.
                this.firstName = name;
                this.middleName = "";
                this.lastName = "";
                this.salutation = "";
                return false;
            }
            return true;
        }
    }
}
