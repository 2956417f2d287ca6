/*
 * Splits a formula string into operator, value and quoted-string tokens, returning one per
 * NextToken call and recording its kind for GetTokenKind. position is the only cursor, and each
 * call resumes where the previous one stopped. Values end at the first operator character without
 * consuming it, so the following call returns that operator. When bit 1 of options is set, quoted
 * text is read whole with backslash escapes. The words true and false at the start of a token
 * become "1" and "0", and SkipChar and SkipString do the look-ahead.
 */
using System;

namespace CodeMessages
{
    /// <summary>
    /// Tokenizes an input string, one token at a time
    /// </summary>
    ///
    internal sealed class Tokenizer
    {
        /// <summary>
        /// Source string
        /// </summary>
        private string input ;
        /// <summary>
        /// Current parse position
        /// </summary>
        private int position ;
        /// <summary>
        /// Last token type
        /// </summary>
        private int tokenKind ;
        /// <summary>
        /// Options
        /// </summary>
        private int options = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        ///
        /// <param name="input">
        /// Source string
        /// </param>
        /// <param name="options">
        /// Options
        /// </param>
        ///
        public Tokenizer(string input,int options)
        {
            this.input = input;
            position = 0;
            tokenKind = -1;
            // Only bit 1 is tested, and it enables quote handling.
            this.options = options;
        }

        /// <summary>
        /// Get the next token
        /// </summary>
        ///
        /// <returns>
        /// System.String
        /// </returns>
        public string NextToken()
        {
            // Input for which StringUtil.SB is true is returned unchanged on every call without
            // moving position.
            if(StringUtil.SB(input))
            {
                return input;
            }
            // The kind is reset on each call, so GetTokenKind describes only the token just
            // returned.
            tokenKind=-1;
            TextBuilder token= new TextBuilder();
            // 0 means outside quotes and 1 or 2 mean inside single or double quotes. 3 or 4 mean
            // just after a backslash inside single or double quotes.
            int quoteState=0;
            while(position<input.Length)
            {
                char ch= input[position];
                if((options&1)!=0)
                {
                    if(quoteState==0)
                    {
                        if(ch=='\'')
                        {
                            quoteState=1;
                        }
                        else if(ch=='"')
                        {
                            quoteState=2;
                        }
                        // The opening quote itself is consumed and never added to the token.
                        if(quoteState!=0)
                        {
                            position++;
                            continue;
                        }
                    }
                    else
                    {
                        // The backslash is dropped and the next character is taken literally. So
                        // \' inside single quotes adds a quote instead of closing, and \\ adds one
                        // backslash.
                        if(ch=='\\' && quoteState!=3 && quoteState!=4)
                        {
                            quoteState=((quoteState==1)?(3):(4));
                        }
                        else
                        {
                            if((quoteState==1 && ch=='\'') || (quoteState==2 && ch=='"'))
                            {
                                // Only the matching quote closes the token, and it is returned
                                // without that quote. A token that had already started as a value
                                // keeps kind 2, so abc'de' yields abcde.
                                position++;
                                if(tokenKind==-1)
                                {
                                    tokenKind=3;
                                }
                                return token.ToString();
                            }
                            if(quoteState==3)
                            {
                                quoteState=1;
                            }
                            if(quoteState==4)
                            {
                                quoteState=2;
                            }	
                            token.Ic(ch);
                        }
                        // Inside quotes, whitespace and operator characters are kept. An unclosed
                        // quote simply collects characters up to the end of input.
                        position++;
                        continue;
                    }
                }
                // Whitespace is skipped without ending the current token, so "12 34" is read as
                // the single value "1234".
                if(!char.IsWhiteSpace(ch))
                {
                    if(char.IsDigit(ch) || ch=='.' || ch=='@')
                    {
                        if(tokenKind==-1)
                        {
                            tokenKind=2;
                        }
                        if(tokenKind==2)
                        {
                            // A '.' arriving while token.E() is 0 has a '0' passed to Ic before
                            // it.
                            if(ch=='.' && token.E()==0)
                            {
                                token.Ic('0');
                            }
                            token.Ic(ch);
                        }
                        else if(tokenKind==1)
                        {
                            return token.ToString();
                        }
                    }
                    else if(char.IsLetter(ch))
                    {
                        if(tokenKind==-1)
                        {
                            tokenKind=2;
                        }
                        if(token.E()>0)
                        {
                            token.Ic(ch);
                        }
                        else
                        {
                            // true and false are recognized only at the start of a token,
                            // case-insensitively, and only when no letter follows. For example,
                            // "True)" returns "1" with position just past the word, while
                            // "trueish" rewinds and is read as an ordinary name.
                            int start=position;
                            if(this.SkipString("true"))
                            {	
                                if(position>=input.Length || !char.IsLetter(input[position]))
                                {
                                    return "1";
                                }
                                position=start;
                            }
                            if(this.SkipString("false"))
                            {
                                if(position>=input.Length || !char.IsLetter(input[position]))
                                {
                                    return "0";
                                }
                                position=start;
                            }
                            token.Ic(ch);
                        }
                    }
                    else
                    {
                        // Any other non-whitespace character is treated as an operator.
                        if(tokenKind==-1)
                        {
                            tokenKind=1;
                        }
                        if(tokenKind==1)
                        {
                            token.Ic(ch);
                            switch (ch)
                            {
                                case '*':			
                                    SkipChar(token,'*');			
                                    break;				
                                case '<':		
                                    SkipChar(token,'=');		
                                    break;	
                                case '>':				
                                    SkipChar(token,'=');		
                                    break;				
                                // Only "==", "=~" and "=#" are accepted, so a lone '=' throws.
                                case '=':				
                                    if(!(SkipChar(token,'=') || SkipChar(token,'~') || SkipChar(token,'#')))
                                    {
                                        throw new ParseException (position+1,"Unknown operator.");
                                    }
                                    break;	
                                case '!':				
                                    SkipChar(token,'=');		
                                    break;					
                                case '&':					
                                    SkipChar(token,'&');		
                                    break;					
                                case '|':					
                                    SkipChar(token,'|');			
                                    break;
                            }
                            // Moves past the operator's last character, whether or not SkipChar
                            // added a second one.
                            position++;
                            return token.ToString();
                        }
                        if(tokenKind==2)
                        {
                            // The operator is not consumed here, so the next NextToken call
                            // returns it.
                            return token.ToString();
                        }
                    }
                }
                position++;
            }
            // At the end of input, whatever was collected is returned. Once everything has been
            // consumed, this is an empty string with kind -1.
            return token.ToString();
        }

        /// <summary>
        /// Get the current position in the input
        /// </summary>
        /// <returns>
        /// int
        /// </returns>
        public int GetPosition()
        {
            // Points just past the last consumed character. After a value ended by an operator, it
            // points at that operator.
            int result =position;
            return result;
        }
        /// <summary>
        /// Type of the last token
        /// </summary>
        ///
        /// <returns>
        /// int
        /// </returns>
        /// <remarks>
        /// -1 - No token yet; 1 - Operator; 2 - Value; 3 - Quoted string
        /// </remarks>
        ///
        public int GetTokenKind()
        {
            int result= tokenKind;
            return result;
        }
        ///
        ///<summary>
        /// Skip a target string and increment the position in the buffer
        ///</summary>
        ///
        /// <param name="target">
        /// String to skip to if it exists
        /// </param>
        ///
        /// <returns>
        /// bool
        /// </returns>
        ///
        private bool SkipString(string target)
        {
            int length = target.Length;
            // Bounds are checked first, so a word that would run past the end of input is simply
            // not matched.
            if(!(input.Length<position+length))
            {
                // The comparison is case-insensitive. On a match, position moves past the word,
                // and callers rewind it if the match has to be rejected.
                if(((JsonUtil.t(input,position,position+length)).ToLower()).Equals(target.ToLower()))
                {
                    position+=length;
                    return true;
                }
            }
            return false;
        }
        ///
        ///<summary>
        /// If the next character is the target, append it to the token and increment the position in the buffer
        ///</summary>
        ///
        /// <param name="token">
        /// Buffer for the token currently being parsed
        /// </param>
        /// <param name="target">
        /// Character to skip to if it exists
        /// </param>
        ///
        /// <returns>
        /// bool
        /// </returns>
        ///
        private bool SkipChar(TextBuilder token,char target)
        {
            bool skipped;
            // position still points at the operator's first character, so the candidate second
            // character is at position+1.
            bool missing=((position+1>=input.Length || !((input[position+1]==target))));
            if(!missing)
            {
                token.Ic(target);
                // Advancing here, plus the caller's own increment, moves past both characters.
                position++;
                skipped=true;
            }
            else
            {
                skipped=false;
            }
            return skipped;
        }
    }
}
