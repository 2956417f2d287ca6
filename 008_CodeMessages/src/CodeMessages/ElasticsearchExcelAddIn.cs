using System;
namespace CodeMessages
{
    ///
    /// <summary>
    /// A numeric node.
    /// </summary>
    ///
    internal sealed class NumberExpression:Expression
    {
        ///
        /// <summary>
        /// The number or field we need to key off of.
        /// </summary>
        ///
        private string name;
        ///
        /// <summary>
        /// Index in the formula.
        /// </summary>
        ///
        internal int position;
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="pos">
        /// Index in the formula
        /// </param>
        /// <param name="name">
        /// Number or field we are keying off of
        /// </param>
        /// <param name="maxRecursion">
        /// Max sets of parenthesis we'll descend into
        /// </param>
        ///
        public NumberExpression(int pos, string name, int maxRecursion):base (maxRecursion)
        {
            // Kept so parse errors raised from Evaluate can point back at this node's place in the
            // formula.
            position = pos;
            this.name = name;
        }
        ///
        ///<summary>
        /// Get the value of the column or number
        ///</summary>
        ///
        /// <param name="columnValues">
        /// Values of the columns from the row of data
        /// </param>
        ///
        /// <returns>
        /// System.Object
        /// </returns>
        /// <exception cref="ParseException">
        /// If the column name isn't found, or if we couldn't convert it to a double
        /// </exception>
        ///
        protected internal override object Evaluate(string[] columnValues)
        {
            try
            {
                // A name starting with "@p" refers to a column by its 1-based number, so "@p3"
                // reads columnValues[2]; anything else is parsed as a number literal.
                if(name.StartsWith("@p"))
                {
                    string indexText= JsonUtil.l(name,2);
                    // H falls back to -1 when the suffix is not a number, which becomes -2 here
                    // and fails the index check below, so a bad column reference ends in the
                    // ParseException.
                    int index= StringUtil.H(indexText,-1)-1;
                    // An index past the end of columnValues throws inside the try and is reported
                    // through the same ParseException as an unparsable value.
                    if(columnValues!=null && columnValues.Length>0 && index>-1)
                    {
                        // The row value is converted to a double here, so text columns referenced
                        // by "@p" fail rather than evaluating as strings.
                        return StringUtil.j(columnValues[index],0d);
                    }
                }
                else
                {
                    return StringUtil.j(name,0d);
                }
            }
            catch (System.Exception)
            {}
            // Reached both when conversion throws and when the column reference is out of range or
            // the row is empty; the message names the raw token in both cases.
            throw new ParseException (position,"Unable to convert the value ["+name+"] to a double.");
        }
        ///
        ///<summary>
        /// Get our index in the formula
        ///</summary>
        ///
        /// <returns>
        /// int
        /// </returns>
        ///
        public override int GetPosition()
        {
            int result =position;
            return result;
        }
    }

    ///
    /// <summary>
    /// Simple literal value node
    /// </summary>
    ///
    internal sealed class TextExpression:Expression
    {
        ///
        /// <summary>
        /// Literal value of the node
        /// </summary>
        ///
        private string value;
        ///
        /// <summary>
        /// Index of our first character in the formula
        /// </summary>
        ///
        internal int position;
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="pos">
        /// Index of our first character in the formula
        /// </param>
        /// <param name="value">
        /// Literal value of the node
        /// </param>
        /// <param name="maxRecursions">
        /// number of parenthesized statements we'll try to parse into
        /// </param>
        ///
        public TextExpression(int pos,string value,int maxRecursions):base(maxRecursions)
        {
            position = pos;
            this.value = value;
        }
        ///
        ///<summary>
        /// Get the value
        ///</summary>
        ///
        /// <param name="columnValues">
        /// Values of the columns from the row of data
        /// </param>
        ///
        /// <returns>
        /// System.Object
        /// </returns>
        ///
        protected internal override object Evaluate(string[] columnValues)
        {
            // The literal is returned unchanged; BinaryExpression decides whether it is treated as
            // a number or as text.
            object result= value;
            return result;
        }
        ///
        ///<summary>
        /// Get our index in the formula
        ///</summary>
        ///
        /// <returns>
        /// int
        /// </returns>
        ///
        public override int GetPosition()
        {
            int result= position;
            return result;
        }
    }
    ///
    /// <summary>
    /// Single value math operations
    /// </summary>
    ///
    internal sealed class UnaryExpression:Expression
    {
        ///
        /// <summary>
        /// Operation type: 11 negate, 12 logical not, 13 bitwise not.
        /// </summary>
        ///
        private int operation ;
        ///
        /// <summary>
        /// Statement we're operating on
        /// </summary>
        ///
        private Expression operand;
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="op">
        /// Operation type
        /// </param>
        /// <param name="node">
        /// Statement we are operating on
        /// </param>
        /// <param name="maxRecursions">
        /// number of paranthesed statements we'll descend into
        /// </param>
        ///
        public UnaryExpression(int op,Expression node,int maxRecursions):base(maxRecursions)
        {
            operation = op;
            operand = node;
        }
        ///
        ///<summary>
        /// Get the value represented by the node
        ///</summary>
        ///
        /// <param name="columnValues">
        /// Values of columns in the row of data
        /// </param>
        ///
        /// <returns>
        /// System.Object
        /// </returns>
        ///
        protected internal override object Evaluate(string[] columnValues)
        {
            object value= operand.Evaluate(columnValues);
            // Only numeric operands are accepted; a text operand, or an operation code outside 11
            // to 13, falls through to "#Error!".
            if(Expression.Y(value))
            {
                double number= Expression.B(value);
                switch (operation)
                {
                    case 11:
                        return (0d-number);
                    case 12:
                        // Logical not treats any value above zero as true, so -5 gives 1 just like
                        // 0 does.
                        return ((number>0d)?(0):(1));
                    case 13:
                        // The cast truncates toward zero before the bitwise complement, so 2.7
                        // becomes 2 and gives -3.
                        int whole=(int)(number);
                        return (~whole);
                }
            }
            return "#Error!";
        }
        ///
        ///<summary>
        /// Get our index in the formula
        ///</summary>
        ///
        /// <returns>
        /// int
        /// </returns>
        ///
        public override int GetPosition()
        {
            // A unary node has no position of its own and reports the position of its operand.
            int result= operand.GetPosition();
            return result;
        }
    }
    ///
    /// <summary>
    /// Binary value operation node
    /// </summary>
    ///
    internal sealed class BinaryExpression:Expression
    {
        ///
        /// <summary>
        /// Type of operation (21 and up).
        /// </summary>
        ///
        private int operation;
        ///
        /// <summary>
        /// Right side of statement
        /// </summary>
        ///
        private Expression right;
        ///
        /// <summary>
        /// Left side of statement
        /// </summary>
        ///
        private Expression left;
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="op">
        /// Type of operation
        /// </param>
        /// <param name="right">
        /// Right side of the statement
        /// </param>
        /// <param name="left">
        /// Left side of the statement
        /// </param>
        /// <param name="maxRecursions">
        /// Number of paranthesed statements we'll try to parse into
        /// </param>
        ///
        public BinaryExpression(int op,Expression right,Expression left,int maxRecursions):base (maxRecursions)
        {
            // The constructor takes the right operand before the left; callers must pass them in
            // that order or the operands of non-commutative operators end up swapped.
            this.right= right;
            this.left = left;
            operation = op;
        }
        ///
        ///<summary>
        /// Get the value represented by this node
        ///</summary>
        ///
        /// <param name="columnValues">
        /// Values of columns for the row of data
        /// </param>
        ///
        /// <returns>
        /// System.Object
        /// </returns>
        ///
        protected internal override object Evaluate(string[] columnValues)
        {
            // The right side is evaluated before the left; errors raised while evaluating the
            // right operand surface first.
            object rightValue= right.Evaluate(columnValues);
            object leftValue= left.Evaluate(columnValues);
            object result;
            // Numeric evaluation is used only when both sides are numbers; if either is text, both
            // are turned into strings and compared or joined as text.
            if(!(Expression.Y(rightValue) && Expression.Y(leftValue)))
            {
                // E comes from the base class; when it is false, mixed or text operands give
                // "#Error!" instead of a text result.
                if(!(E()))
                {
                    result="#Error!";
                }
                else
                {
                    // Numeric operands are formatted with StringUtil.SM so that, for example, 5
                    // joined with "a" produces text from the same formatting used elsewhere.
                    result= EvaluateText(Expression.Y(rightValue)?StringUtil.SM(Expression.B(rightValue)):rightValue.ToString(),Expression.Y(leftValue)?StringUtil.SM(Expression.B(leftValue)):leftValue.ToString());
                }
            }
            else
            {
                result= EvaluateNumbers(Expression.B(rightValue),Expression.B(leftValue));
            }
            return result;
        }
        private object EvaluateText(string right,string left)
        {
            object result;
            switch (operation)
            {
                case 41:
                    // Code 41 joins text when either operand is text and adds when both are
                    // numbers.
                    result= left+right;
                    break;
                case 51:
                    // Text ordering uses string.CompareTo, which is culture-sensitive, so results
                    // can differ from plain ordinal order.
                    result=((left.CompareTo(right)<0)?(1):(0));
                    break;
                case 52:
                    int lessOrEqual;
                    if(left.CompareTo(right)>0)
                    {
                        lessOrEqual=0;
                    }
                    else
                    {
                        lessOrEqual=1;
                    }
                    result=lessOrEqual;
                    break;
                case 53:
                    int greaterOrEqual;
                    if(left.CompareTo(right)<0)
                    {
                        greaterOrEqual=0;
                    }
                    else
                    {
                        greaterOrEqual=1;
                    }	
                    result=greaterOrEqual;
                    break;
                case 54:
                    result=((left.CompareTo(right)>0)?(1):(0));
                    break;
                case 61:
                    result=((left.Equals(right)?(1):(0)));
                    break;
                case 62:
                    result=((left.Equals(right)?(0):(1)));
                    break;
                case 63:
                    // Code 63 compares through CultureComparer.a instead of plain Equals.
                    result=((CultureComparer.a(left,right)?(1):(0)));
                    break;
                case 64:
                    // The right operand is used as a regular expression pattern and is compiled
                    // anew on every evaluation; a bad pattern throws out of Evaluate.
                    result=((new System.Text.RegularExpressions.Regex(right).Match(left).Success?(1):(0)));
                    break;
                case 101:
                    try
                    {
                        int both;
                        // Logical and first tries to read both sides as booleans with
                        // StringUtil.Cx; if that throws, it falls back to testing that neither
                        // side is blank.
                        if(!((StringUtil.Cx(left,false) && StringUtil.Cx(right,false))))
                        {
                            both=0;
                        }
                        else
                        {
                            both=1;
                        }
                        result=both;
                    }
                    catch (System.Exception)
                    {	
                        int bothFilled;
                        if(StringUtil.SB(left)||StringUtil.SB(right))
                        {
                            bothFilled=0;
                        }
                        else
                        {
                            bothFilled=1;
                        }
                        result=bothFilled;
                    }
                    break;
                case 111:
                    try
                    {
                        int either;
                        // Logical or follows the same rule as code 101: boolean parse first, and
                        // on failure, true when at least one side is non-blank.
                        if(!((StringUtil.Cx(left,false)|| StringUtil.Cx(right,false))))
                        {
                            either=0;
                        }
                        else
                        {
                            either=1;
                        }
                        result=either;
                    }
                    catch (System.Exception)
                    {
                        int eitherFilled;
                        if(StringUtil.SB(left) && StringUtil.SB(right))
                        {
                            eitherFilled=0;
                        }
                        else
                        {
                            eitherFilled=1;
                        }
                        result=eitherFilled;
                    }
                    break;
                default:
                    // Operators with only a numeric meaning, such as subtraction or power, give
                    // "#Error!" when either side is text.
                    result="#Error!";
                    break;
            }
            return result;
        }
        private object EvaluateNumbers(double right,double left)
        {
            int rightInt,leftInt;
            object result;
            switch (operation)
            {
                case 21:
                    // Code 21 raises left to the power of right, so 2 ^ 3 gives 8.
                    result= System.Math.Pow(left,right);
                    break;
                case 31:
                    result= left*right;
                    break;
                case 32:
                    // Division uses doubles, so dividing by zero gives infinity or NaN rather than
                    // throwing.
                    result= left/right;
                    break;	
                case 33:				
                    result= left%right;	
                    break;	
                case 34:					
                    // Integer division truncates toward zero: 7 and 2 give 3, and -7 and 2 give
                    // -3. A zero divisor turns the infinity into an undefined int value without an
                    // exception.
                    result=(int)(left/right);	
                    break;
                case 41:	
                    result= left+right;
                    break;	
                case 42:				
                    result= left-right;
                    break;	
                case 51:			
                    result=((left<right)?(1):(0));	
                    break;	
                case 52:			
                    int lessOrEqual;
                    if(!((left<=right)))
                    {
                        lessOrEqual=0;
                    }
                    else
                    {
                        lessOrEqual=1;
                    }
                    result=lessOrEqual;
                    break;
                case 53:			
                    int greaterOrEqual;
                    if(!((left>=right)))
                    {
                        greaterOrEqual=0;
                    }
                    else
                    {
                        greaterOrEqual=1;
                    }	
                    result=greaterOrEqual;	
                    break;
                case 54:			
                    result=((left>right)?(1):(0));	
                    break;	
                case 61:				
                    result=((left==right?(1):(0)));	
                    break;	
                case 62:	
                    int notEqual;
                    if(left==right)
                    {
                        notEqual=0;
                    }
                    else
                    {
                        notEqual=1;
                    }
                    result=notEqual;	
                    break;
                case 71:			
                    // The bitwise operators truncate both sides to int first, so 5.9 and 3.2 act
                    // as 5 and 3.
                    rightInt=(int)right;
                    leftInt=(int)left;
                    result=leftInt & rightInt;
                    break;		
                case 81:
                    rightInt=(int)right;
                    leftInt=(int)left;	
                    result= leftInt^rightInt;	
                    break;
                case 91:		
                    rightInt=(int)right;
                    leftInt=(int)left;	
                    result=leftInt | rightInt;
                    break;
                case 101:
                    int both;
                    // Numeric and and or treat only values above zero as true; negative numbers
                    // count as false.
                    if(!((left>0d && right>0d)))
                    {
                        both=0;
                    }
                    else
                    {
                        both=1;
                    }
                    result=both;
                    break;
                case 111:
                    int either;
                    if(!((left>0d || right>0d)))
                    {
                        either=0;
                    }
                    else
                    {
                        either=1;
                    }
                    result=either;
                    break;
                default:	
                    result="#Error!";
                    break;
            }
            return result;
        }
        ///
        ///<summary>
        /// Get our index in the formula
        ///</summary>
        ///
        /// <returns>
        /// int
        /// </returns>
        ///
        public override int GetPosition()
        {
            // The position of a binary node is that of its left operand.
            int result= left.GetPosition();
            return result;
        }
    }
}
