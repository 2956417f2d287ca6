namespace App.Failures
{
    /*
  Raw token recognizer - rather rudimentary, does not parse e.g.
  numbers - allows parser to provide a more strict grammar
*/
    internal sealed class FormulaTokenizer
    {
        /*
    Current string being parsed by the tokeniser.  Set by the constructor
    or SetText
  */
        private string text;
        /*
    Current position in scanned string
  */
        private int position;
        /*
    Length of token under cursor
  */
        private int tokenLength;
        private char current;

        public FormulaTokenizer() : this("")
        {
        }
        /*
    Create a new tokeniser for the specified string
  */
        public FormulaTokenizer(string value)
        {
            SetText(value);
        }
        /*
    Set the string to be tokenised & set the cursor back to 0
  */
        public void SetText(string value)
        {
            text = value;
            position = 0;
            tokenLength = 0;
        }
        /*
    Set the token length to 0
  */
        public void ResetLength()
        {
            tokenLength = 0;
        }
        /*
    Get the current token start position
  */
        public int GetPosition()
        {
            int result = position;
            return result;
        }
        /*
    Scan a token off the current position, remembering the token length
  */
        public string ReadToken()
        {
            // Move along:
            this.current = '\0';
            this.position += this.tokenLength;
            while (this.position < this.text.Length && ValueFormatter.F(this.text[this.position]))
            {
                (this.position)++;
            }
            string result;
            if (this.position >= this.text.Length)
            {
                // No more input
                result = null;
            }
            else
            {
                // Remember the location we are starting at, then find a token length
                this.tokenLength = 0;
                if (this.IsPunctuation(this.text[this.position]))
                {
                    this.tokenLength = 1;
                }
                else if (ValueFormatter.z(PathUtil.K(this.text, this.position)).Length > 0)
                {
                    // It's an operation
                    string operation = ValueFormatter.z(PathUtil.K(this.text, this.position));
                    this.tokenLength = operation.Length;
                }
                else if ((ValueFormatter.Hx(PathUtil.K(this.text, this.position))).Length > 0)
                {
                    // It's one of the named, alphabetic operator combinations    
                    string named = ValueFormatter.Hx(PathUtil.K(this.text, this.position));
                    this.tokenLength = named.Length;
                }
                else if ((this.current = this.text[this.position]) == '.' || ValueFormatter.R(this.current))
                {

                    // Read a numeric ref - simple numbers or cell refs (A1) and row and column
                    // refs ($A1, A$1) are allowed
                    (this.tokenLength)++;
                    while (this.position + this.tokenLength < this.text.Length && ValueFormatter.R(this.text[this.position + this.tokenLength]))
                    {
                        (this.tokenLength)++;
                    }
          
                    if (this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == '.')
                    {
                        (this.tokenLength)++;
                    }
                    
                    if (this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == ':')
                    {
                        (this.tokenLength)++;
                        while (this.position + this.tokenLength < this.text.Length && ValueFormatter.z(PathUtil.K(this.text, this.position + this.tokenLength)).Length <= 0 && !this.IsPunctuation(this.text[this.position + this.tokenLength]))
                        {
                            (this.tokenLength)++;
                            if (this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == '[')
                            {
                                // Relative range reference
                                (this.tokenLength)++;
                                if (this.position + this.tokenLength < this.text.Length && ((this.current = this.text[this.position + this.tokenLength]) == '+' || this.current == '-'))
                                {
                                    (this.tokenLength)++;
                                }
                            }
                        }
                    }

                    while (this.position + this.tokenLength < this.text.Length && ValueFormatter.R(this.text[this.position + this.tokenLength]))
                    {
                        (this.tokenLength)++;
                    }

                    if (this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == 'E')
                    {
                        // It's an engineering number e.g. 1E+10
                        (this.tokenLength)++;
                        if (this.position + this.tokenLength < this.text.Length && (this.text[this.position + this.tokenLength] == '+' || this.text[this.position + this.tokenLength] == '-'))
                        {
                            (this.tokenLength)++;
                        }
                    }

                    while(this.position + this.tokenLength < this.text.Length && ValueFormatter.R(this.text[this.position + this.tokenLength])){
                     (this.tokenLength)++;
                    }
                   
                }else if((this.current = this.text[this.position]) =='"') {

                    // Read a string - up to the matching "
                    this.tokenLength++;
                    while(this.position + this.tokenLength < this.text.Length && (this.text[this.position + this.tokenLength] != '"' || this.position + this.tokenLength + 2 < this.text.Length && this.text[this.position + this.tokenLength + 1] == '"'))
                    {
                        this.tokenLength += this.text[this.position + this.tokenLength] == '"' ? 2 : 1;
                    }
                    if(this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == '"')
                    {
                        (this.tokenLength)++;
                     }

        /* See if it's a cell reference with embedded sheet name */

                } else if((this.current = this.text[this.position]) == '\'') {
                    
                    /* Look for sheet name */

                    this.tokenLength++;
                    while(this.position + this.tokenLength < this.text.Length && (this.text[this.position + this.tokenLength] != '\'' || this.position + this.tokenLength + 2 < this.text.Length && this.text[this.position + this.tokenLength + 1] == '\''))
                    {
                    this.tokenLength += this.text[this.position + this.tokenLength] == '\'' ? 2 : 1;
                    }
          
                    if(this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == '\'')
                    {
                        (this.tokenLength)++;
                    }

          
                    while(this.position + this.tokenLength < this.text.Length && ValueFormatter.z(PathUtil.K(this.text, this.position + this.tokenLength)).Length <= 0 && ValueFormatter.x(this.text[this.position + this.tokenLength]) && !this.IsPunctuation(this.text[this.position + this.tokenLength]))
                    {
                        (this.tokenLength)++;

                        /* Handle relative references e.g. [-1] */
            
                        if (this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == '[')
                        {
                            (this.tokenLength)++;
                            if(this.position + this.tokenLength < this.text.Length && ((this.current = this.text[this.position + this.tokenLength]) == '+' || this.current == '-'))
                            {
                                (this.tokenLength)++;
                            }
                        }
                    }

          /* After the sheetname we expect the reference to be in A1 format... */
          if (this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == '!'){
            ContinueToken();
          }
                }else{
                    ContinueToken();
                    }
                string token;
                token = PathUtil.N(this.text, this.position, this.position + this.tokenLength);
                result = token;
            }
            return result;
        }
        /*
    Continue forward to the end of the token (bit of hack). To be called
    from after a "'x'!" within a cell reference
  */
        private void ContinueToken()
        {
            while (this.position + this.tokenLength < this.text.Length && ValueFormatter.z(PathUtil.K(this.text, this.position + this.tokenLength)).Length <= 0 && !this.IsPunctuation(this.text[this.position + this.tokenLength]))
            {
                (this.tokenLength)++;
                if (this.position + this.tokenLength < this.text.Length && this.text[this.position + this.tokenLength] == '[')
                {
                    (this.tokenLength)++;
                    if (this.position + this.tokenLength < this.text.Length && ((this.current = this.text[this.position + this.tokenLength]) == '+' || this.current == '-'))
                    {
                        (this.tokenLength)++;
                    }
                }
            }
        }

        /*
    Determine if the specified character is a punctuation mark
  */
        private bool IsPunctuation(char a)
        {
          bool isPunctuation;
          if (a!='(' && a!=')' && a!='{' && a!='}' && a!=';' && a!=',' && a!=' '){
            isPunctuation=false;
          } else {
            isPunctuation=true;
          }
            return isPunctuation;
        }
    }

}
