/*
 * Parses infix expressions into a tree of Expression nodes and evaluates that tree against an
 * array of string parameter values. Parse reads tokens from ExpressionTokenizer and turns operator
 * text into numeric codes whose tens digit sets how tightly they bind. It keeps operands and
 * pending operator codes in two AhW collections and reduces pending operators into UnaryOperation
 * and BinaryOperation nodes over NumberOperand and StringOperand leaves. Evaluation yields double
 * or int values, the text "#Error!" when an operation cannot be applied, or strings when option
 * bit 1 is set; the same bit lets the tokenizer read quoted text. Errors carry a character
 * position in ExpressionException.
 */
using System;
using System.Text.RegularExpressions;

namespace valritec {
  /// <summary>
  /// Abstract class for all parser objects.
  /// </summary>
  abstract internal class Expression {

    /// <summary>
    /// Get the token position.
    /// </summary>
    /// <returns>token position</returns>
    public abstract int GetPosition();

    /// <summary>
    /// Last operator applied at the top of the expression.
    /// </summary>
    internal int lastOperator = -1;

    /// <summary>
    /// Evaluation.
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    protected internal abstract object Evaluate(string[] values);

    /// <summary>
    /// options.
    /// </summary>
    protected internal int options = 0;

    /// <summary>
    /// Creates an expression with the given options.
    /// </summary>
    protected internal Expression(int options) {
      this.options = options;
    }

    /// <summary>
    /// tokenize.
    /// </summary>
    /// <param name="text">math expression.</param>
    /// <returns>expression object.</returns>
    public static Expression Parse(string text) { 
      Expression result = Expression.Parse(text, 0);
      return result;
    }

    /// <summary>
    /// Parses an expression with the given options.
    /// </summary>
    /// <param name="text">text</param>
    /// <param name="options">options</param>
    /// <returns>expr.</returns>
    public static Expression Parse(string text, int options) { 
      int lastOperator, current, top;
      AhW operands, operators;
      ExpressionTokenizer tokenizer;
      string token;

      Expression result;

      // When Any.Rx holds for the input, the caller gets null rather than an expression or an
      // exception.
      if (Any.Rx(text)) { 
        return null;
      }

      lastOperator = -1;
      operands = new AhW();
      operators = new AhW();
      // 100000 is larger than every operator code, so it acts as the bottom marker. No reduction
      // limit reaches it, and the final loop stops when it comes back.
      operators.a((object) 100000);

      tokenizer = new ExpressionTokenizer(text, options);
      // Starting at 100000 rather than 2 means a leading '-' is read as unary code 11.
      current = 100000;
      int previous = -1;

      try {

        // Quoted tokens (type 3) keep the loop going whatever Any.Rx says of their text, so a
        // quoted operand is never taken as the end of input.
        while (!Any.Rx(token = tokenizer.Next()) || tokenizer.GetTokenType() == 3) {
          switch (tokenizer.GetTokenType()) {
            case 2:
              operands.a((object) new NumberOperand(tokenizer.GetPosition(), token, options));
              break;

            case 3:
              operands.a((object) new StringOperand(tokenizer.GetPosition(), token, options));
              break;

            case 1: 
              // The previous token type and the previous operator code are passed so that '-' can
              // be told apart as binary or unary.
              current = Expression.GetOperator(token, previous, current);
              if (current > 10) {
                // Pending operators in lower tens groups bind tighter and are reduced first. For
                // example, for '+' (41) the limit is 50, so in "2*3+4" the pending 31 is reduced
                // before 41 is stored. An equal group is reduced too, which makes these operators
                // left-associative.
                int limit = (current/10 + 1)*10;
                // Unary codes 11-13 would get limit 20; limit 10 makes the loop below reduce
                // nothing, so a prefix operator never reduces what came before it.
                if (limit == 20) { limit = 10; }
                // The loop stops at '(' (code 1) or at the marker. The value that stopped it is
                // put back before the new code is added.
                while ((top = Expression.PopInt(operators)) < limit && top > 10) { 
                  Expression.Reduce(operands, top, options);
                }
                operators.a((object) top);
                operators.a((object) current);
              }              
              else if (current == 1) {
                // '(' is stored as a floor that the loops above will not reduce past.
                operators.a((object) current);
              }
              else if (current == 2) {
                // ')' reduces everything down to the matching '(' code, which is popped and
                // dropped. lastOperator records the last code reduced.
                while ((top = Expression.PopInt(operators)) > 10) { 
                  lastOperator = top;
                  Expression.Reduce(operands, top, options);
                }
              }
              break;

            default:
              throw new ExpressionException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
          }
          // Kept for the next GetOperator call, so that '-' after a number is read as subtraction.
          previous = tokenizer.GetTokenType();
        }

        // Reduces whatever is left down to the marker. The last code reduced here is the outermost
        // operator of the expression.
        while ((current = Expression.PopInt(operators)) < 100000) {
          lastOperator = current;
          Expression.Reduce(operands, current, options);
        }

      } catch (ExpressionException x) {
        // Reduce and GetOperator throw with position -1, and the tokenizer's current position is
        // filled in here.
        if (x.GetPosition() == -1) { x.SetPosition(tokenizer.GetPosition()); }
        throw x;
      } catch (Exception y) {
        // Any other failure is wrapped so that callers only see ExpressionException with a
        // position.
        throw new ExpressionException(tokenizer.GetPosition(), Any.Qa(y));
      }

      // Exactly one tree must remain. For example, "(1)(2)" leaves two operands and is rejected.
      if (!(operands.s() == 1)) {
        throw new ExpressionException(-1, "Invalid expression");
      }

      result = (Expression) operands.o();
      // Stored on the root so that EvaluateToString can tell comparison and logical results apart
      // from arithmetic ones.
      result.lastOperator = lastOperator;
      return result;
    }

    /// <summary>
    /// evaluate as a string.
    /// </summary>
    /// <param name="values">input values</param>
    /// <returns>result.</returns>
    public string EvaluateToString(string[] values) { 
      object value = this.Evaluate(values);
      double number; string result;

      // "#Error!" comes from an operation that could not be applied. It is reported with the
      // root's position.
      if (value.Equals("#Error!")) {
        throw new ExpressionException(this.GetPosition(), "Unable to evaluate the expr. index: " + this.GetPosition() + ".");
      }

      if (!this.KeepsStrings() || Expression.IsNumber(value)) {

        number = Expression.ToDouble(value);

        // True only for a number whose outermost operator is a comparison, a match, a logical
        // operator or '!'. For example, "2<3" gives 1 and is printed "true", while "2*3" gives 6
        // formatted by Any.Rb.
        if (!(!Expression.IsNumber(value) || lastOperator != 51 && lastOperator != 52 && lastOperator != 53 && lastOperator != 54 && lastOperator != 61 && lastOperator != 62 && lastOperator != 101 && lastOperator != 111 && lastOperator != 12 && lastOperator != 63 && lastOperator != 64)) {
          result = (number > 0) ? "true" : "false";
        } else {  result = Any.Rb(number); }
      } else {
        result = value.ToString();
      }
      return result;
    }

    /// <summary>
    /// Tells whether string values are kept.
    /// </summary>
    protected internal bool KeepsStrings() { 
      // Bit 1 of options enables both quoted tokens in the tokenizer and string operations in
      // BinaryOperation.
      bool result = ((this.options & 1) == 1);
      return result;
    }

    /// <summary>
    /// Pops an operator code.
    /// </summary>
    /// <param name="stack"></param>
    /// <returns></returns>
    private static int PopInt(AhW stack) { 
      int result = (int) (stack.o());
      return result;
    }

    /// <summary>
    /// Returns the code of an operator.
    /// </summary>
    private static int GetOperator(string token, int previousType, int previousOperator) {
      int code;
      if (token.Equals("(")) { code = 1; }
      else if (token.Equals(")")) { code = 2; }
      else if (token.Equals("-")) { code = (previousType == 2 || previousOperator == 2) ? 42 : 11; }
      else if (token.Equals("!")) { code = 12; }
      else if (token.Equals("~")) { code = 13; }
      else if (token.Equals("**")) { code = 21; }
      else if (token.Equals("*")) { code = 31; }
      else if (token.Equals("/")) { code = 32; }
      else if (token.Equals("%")) { code = 33; }
      else if (token.Equals("\\")) { code = 34; }
      else if (token.Equals("+")) { code = 41; }

      else if (token.Equals("<")) { code = 51; }
      else if (token.Equals("<=")) { code = 52; }
      else if (token.Equals(">=")) { code = 53; }
      else if (token.Equals(">")) { code = 54; }
      else if (token.Equals("==")) { code = 61; }
      else if (token.Equals("!=")) { code = 62; }
      else if (token.Equals("=~")) { code = 63; }
      else if (token.Equals("=#")) { code = 64; }

      else if (token.Equals("&")) { code = 71; }
      else if (token.Equals("^")) { code = 81; }
      else if (token.Equals("|")) { code = 91; }
      else if (token.Equals("&&")) { code = 101; }
      else if (token.Equals("||")) { code = 111; }
      else { 
        // Position -1 is replaced by Parse with the tokenizer position.
        throw new ExpressionException(-1, "Cannot parse operator: " + token + ".");
      }
      return code;
    }

    /// <summary>
    /// Returns the text of an operator code.
    /// </summary>
    private static string GetOperatorText(int code) {
      // Reduce uses this to name the operator in its missing-operand message. Both 11 and 42 map
      // back to "-".
      string text;
      switch (code) {
        case 1:
          text = "(";
          break;
        case 2:
          text = ")";
          break;
        case 11:
          text = "-";
          break;
        case 12:
          text = "!";
          break;
        case 13:
          text = "~";
          break;
        case 21:
          text = "**";
          break;
        case 31:
          text = "*";
          break;
        case 32:
          text = "/";
          break;
        case 33:
          text = "%";
          break;
        case 34:
          text = "\\";
          break;
        case 41:
          text = "+";
          break;
        case 42:
          text = "-";
          break;

        case 51:
          text = "<";
          break;
        case 52:
          text = "<=";
          break;
        case 53:
          text = ">=";
          break;
        case 54:
          text = ">";
          break;

        case 61:
          text = "==";
          break;
        case 62:
          text = "!=";
          break;
        case 63:
          text = "=~";
          break;
        case 64:
          text = "=#";
          break;

        case 71:
          text = "&";
          break;
        case 81:
          text = "^";
          break;
        case 91:
          text = "|";
          break;
        case 101:
          text = "&&";
          break;
        case 111:
          text = "||";
          break;
        default:
          throw new ExpressionException(-1, "Unknown operator index.");
      }
      return text;
    }

    /// <summary>
    /// Applies an operator to the operands on the stack.
    /// </summary>
    private static void Reduce(AhW stack, int code, int options) {
      Expression right, left;

      // At least one operand is needed, even for a unary operator.
      if (!(stack.s() >= 1)) {
        throw new ExpressionException(-1, "Missing operands for " + Expression.GetOperatorText(code) + ".");
      }

      // The right operand was added last, so it is taken first.
      right = (Expression) stack.o();

      // Only codes 11, 12 and 13 take a single operand.
      if (code == 11 || code == 12 || code == 13) {
        stack.a((object) new UnaryOperation(code, right, options));
      } else {
        if (!(stack.s() >= 1)) {
          throw new ExpressionException(-1, "Missing operands for " + Expression.GetOperatorText(code) + ".");
        }
        left = (Expression) stack.o();
        // The constructor receives right before left, matching the order in which they were taken.
        stack.a((object) new BinaryOperation(code, right, left, options));
      }
    }

    /// <summary>
    /// number?.
    /// </summary>
    protected internal static bool IsNumber(object value) {
      // Comparison, logical and bitwise results are boxed ints, so int must count as a number
      // here.
      bool result = (value is double || value is int);
      return result;
    }

    /// <summary>
    /// Converts a number to double; anything else gives NaN.
    /// </summary>
    protected internal static double ToDouble(object value) { 
      double result;
      if (value is double) {
        result = (double) value;
      } else if (value is int) {
        result = Convert.ToDouble(value);
      } else { 
        result = double.NaN;
      }
      return result;
    }

  }

  /// <summary>
  /// Numeric operand or parameter reference.
  /// </summary>
  internal sealed class NumberOperand : Expression {

    private string text;
    internal int position;

    /// <summary>
    /// Creates the operand.
    /// </summary>
    public NumberOperand(int position, string text, int options) : base(options) {
      this.position = position;
      this.text = text;
    }

    /// <summary>
    /// Returns the number, or the parameter value for @pN.
    /// </summary>
    protected internal override object Evaluate(string[] values) { 
      string indexText; int index; object result;
      try {
        // For "@p" references, Any.kw's result minus one is the index into values, so a result of
        // 1 selects values[0]. A negative index or an empty array skips the lookup and ends in the
        // exception below.
        if (this.text.StartsWith("@p")) {
          indexText = AUB.v(this.text, 2);
          index = Any.kw(indexText, -1) - 1;
          if (values != null && values.Length > 0 && index > -1) { 
            result = Any.s(values[index], 0d);
            return result;
          }
        } else { 
          result = Any.s(this.text, 0d);
          return result;
        } 
      } catch(Exception ) {
      }
      throw new ExpressionException(position, "Unable to convert the value [" + this.text + "] to double.");
    }

    /// <summary>
    /// Returns the position.
    /// </summary>
    public override int GetPosition() { 
      int result = position;
      return result;
    }

  }

  /// <summary>
  /// Quoted string operand.
  /// </summary>
  internal sealed class StringOperand : Expression {

    private string text;
    internal int position;

    /// <summary>
    /// Creates the operand.
    /// </summary>
    public StringOperand(int position, string text, int options) : base(options) {
      this.position = position;
      this.text = text;
    }

    /// <summary>
    /// Returns the text.
    /// </summary>
    protected internal override object Evaluate(string[] values) { 
      // The tokenizer does not add the surrounding quotes to the text, so the value has none.
      object result = this.text;
      return result;
    }

    /// <summary>
    /// Returns the position.
    /// </summary>
    public override int GetPosition() { 
      int result = position;
      return result;
    }

  }

  /// <summary>
  /// Unary operation.
  /// </summary>
  internal sealed class UnaryOperation : Expression {

    private int code;
    private Expression operand;

    /// <summary>
    /// Creates the operation.
    /// </summary>
    public UnaryOperation(int code, Expression operand, int options) : base(options) {
      this.code = code;
      this.operand = operand;
    }

    /// <summary>
    /// Evaluates the operation.
    /// </summary>
    protected internal override object Evaluate(string[] values) { 

      // A non-number operand, including "#Error!" from below, makes the result "#Error!".
      object value = operand.Evaluate(values);
      double number;
      int bits;
      object result;

      if (Expression.IsNumber(value)) {
        number = Expression.ToDouble(value);
        switch (code) {
          case 11:
            // Subtraction from 0 yields a double.
            result = 0 - number;
            break;
          case 12:
            // Logical not treats only positive values as true, so !0 and !-3 both give 1.
            result = (number > 0) ? 0 : 1;
            break;
          case 13:
            // The value is truncated to int before the complement, so ~5.7 gives ~5, which is -6.
            bits = (int) number;
            result = ~ bits;
            break;
          default:
            result = "#Error!";
            break;
        }
      } else {
        result = "#Error!";
      }
      return result;
    }

    /// <summary>
    /// Returns the position of the operand.
    /// </summary>
    public override int GetPosition() { 
      // Error messages point at the operand's position, since an operation keeps none of its own.
      int result = this.operand.GetPosition();
      return result;
    }

  }

  /// <summary>
  /// Binary operation.
  /// </summary>
  internal sealed class BinaryOperation : Expression {

    private int code;
    private Expression right, left;

    /// <summary>
    /// Creates the operation.
    /// </summary>
    public BinaryOperation(int code, Expression right, Expression left, int options) : base(options) { 
      this.right = right;
      this.left = left;
      this.code = code;
    }

    /// <summary>
    /// Evaluates the operation on numbers, or on strings when kept.
    /// </summary>
    protected internal override object Evaluate(string[] values) { 
      // Both sides are always evaluated, right first; && and || do not short-circuit.
      object rightValue = right.Evaluate(values);
      object leftValue = left.Evaluate(values);
      object result;

      if (!(Expression.IsNumber(rightValue) && Expression.IsNumber(leftValue))) {
        if (!this.KeepsStrings()) {
          result = "#Error!";
        } else {
          // Numbers are formatted with Any.Rb so that mixed operands can be compared as text.
          result = EvaluateStrings((Expression.IsNumber(rightValue) ? Any.Rb(Expression.ToDouble(rightValue)) : rightValue.ToString()),
                 (Expression.IsNumber(leftValue) ? Any.Rb(Expression.ToDouble(leftValue)) : leftValue.ToString()));
        }
      } else {
        // Reached only when both sides are int or double; ints are widened to double.
        result = EvaluateNumbers(Expression.ToDouble(rightValue), Expression.ToDouble(leftValue));
      }
      return result;
    }
    
    /// <summary>
    /// Evaluates the operation on strings.
    /// </summary>
    private object EvaluateStrings(string right, string left) {
      object result;
      switch (this.code) {
        case 41:
          result = left + right;
          break;

        case 51:
          // string.CompareTo uses the current culture's ordering, not character codes.
          result = (left.CompareTo(right) < 0) ? 1 : 0;
          break;

        case 52:
          // "<=" is written as "not greater", and ">=" below as "not less".
          result = (left.CompareTo(right) > 0) ? 0 : 1;
          break;

        case 53:
          result = (left.CompareTo(right) < 0) ? 0 : 1;
          break;

        case 54:
          result = (left.CompareTo(right) > 0) ? 1 : 0;
          break;

        case 61:
          result = left.Equals(right) ? 1 : 0;
          break;

        case 62:
          result = left.Equals(right) ? 0 : 1;
          break;

        case 63:
          result = Anm.G(left, right) ? 1 : 0;
          break;

        case 64:
          // Right is the regex pattern and is matched anywhere in left. For example, "abc" =# "b"
          // gives 1.
          result = new Regex(right).Match(left).Success ? 1 : 0;
          break;

        case 101:
          // &&
          try {
            // Both sides are read with Any.kg with default false. If that throws, the result falls
            // back to Any.Rx tests on the raw texts.
            result = (Any.kg(left, false) && Any.kg(right, false)) ? 1 : 0;
          } catch (Exception) {
            result = 
              (!Any.Rx(left) && !Any.Rx(right)) ? 1 : 0;
          }
          break;

        case 111:
          // ||
          try {
            result = (Any.kg(left, false) || Any.kg(right, false)) ? 1 : 0;
          } catch (Exception) {
            result = 
              (!Any.Rx(left) || !Any.Rx(right)) ? 1 : 0;
          }
          break;

        default:
          // Operators with no string meaning, such as '-', '*' and bitwise ones, give "#Error!".
          result = "#Error!";
          break;
      }
      
      return result;
    }
    
    /// <summary>
    /// Evaluates the operation on numbers.
    /// </summary>
    private object EvaluateNumbers(double right, double left) {
      int rightBits, leftBits;

      object result; switch (code) {
        case (21):
          // **
          result = System.Math.Pow(left, right);
          break;

        case (31):
          // *
          result = (left * right);
          break;

        case (32):
          // /
          result = (left / right);
          break;

        // C#'s remainder takes the sign of left, so -7 % 3 gives -1.
        case (33):        
          // %
          result = (left % right);
          break;

        case (34):
          // \
          result = (int) (left / right);
          break;

        case (41):
          // +
          result = (left + right);
          break;
          
        // Code 42 is binary minus; unary minus is handled by UnaryOperation.
        case (42):
          result = (left - right);
          break;
          
        case (51):
          // <
          result = ((left < right) ? 1 : 0);
          break;

        case (52):
          // <=
          result = ((left <= right)? 1 : 0);
          break;

        case (53):
          // >=
          result = ((left >= right)? 1 : 0);
          break;

        case (54):
          // >
          result = (left > right) ? 1 : 0;
          break;

        case (61):
          // ==
          result = (left == right)? 1 : 0;
          break;

        case (62):
          // !=
          result = ((left == right) ? 0 : 1);
          break;

        case 71:
          // Operands are truncated to int first, so 6.9 & 3 is 6 & 3, which is 2.
          rightBits = (int) right;
          leftBits = (int) left;          
          result = (leftBits & rightBits);
          break;

        case 81:
          rightBits = (int) right;
          leftBits = (int) left;          
          result = (leftBits ^ rightBits);
          break;

        case 91:
          rightBits = (int) right;
          leftBits = (int) left;          
          result = (leftBits | rightBits);
          break;

        // Only positive values count as true, so -1 && 1 gives 0.
        case 101:
          // &&
          result = ((left > 0 && right > 0)? 1 : 0);
          break;

        case 111:
          // ||
          result = ((left > 0 || right > 0)? 1 : 0);
          break;

        default:
          result = "#Error!";
          break;
      }
      return result;
    }
    
    /// <summary>
    /// Returns the position of the left operand.
    /// </summary>
    public override int GetPosition() { 
      // Uses the left operand's position, as that is where the operation starts in the text.
      int result = left.GetPosition();
      return result;
    }

  }

  /// <summary>
  /// the tokenizer.
  /// </summary>
  internal sealed class ExpressionTokenizer {

    private string text;
    /// <summary>
    /// tokenType is -1 when no token has been read, 1 for an operator, 2 for a number or word, and
    /// 3 for quoted text. position indexes the next character to read.
    /// </summary>
    private int position, tokenType, options = (0);

    /// <summary>
    /// tokenizer.
    /// </summary>
    public ExpressionTokenizer(string text, int options) { 
      this.text = text;
      this.position = 0;
      this.tokenType = -1;
      this.options = (options);
    }

    /// <summary>
    /// Returns the next token.
    /// </summary>
    public string Next() { 

      AUm buffer;
      int quote;
      char ch;
      string result;

      // When Any.Rx holds for the text, the text itself is returned and tokenType is left
      // unchanged.
      if (Any.Rx(this.text)) {
        result = this.text;
      } else {
        // The type is reset for each token, so GetTokenType describes only the token just
        // returned.
        this.tokenType = -1;
        buffer = new AUm();
        // quote is 0 outside quotes, 1 inside single quotes, 2 inside double quotes, and 3 or 4
        // just after a backslash in each.
        quote = 0;

        while (this.position < this.text.Length) {
          ch = this.text[this.position];

          if ((options & 1) != 0) {
            // remove quote.
            if (quote == 0) {
              // The opening quote is skipped and not stored in the token.
              if (ch == '\'') { 
                quote = 1;
              } else if (ch == '"') { 
                quote = 2;
              }
              if (quote != 0) { this.position = (this.position + 1); continue; }
            } else if (ch == '\\' && (quote != 3 && quote != 4)) {
              // A backslash inside quotes is dropped and makes the next character literal, so
              // 'it\'s' gives it's.
              quote = (quote == 1) ? 3 : 4;
              this.position = (this.position + 1);
              continue;
            } else if ((quote == 1 && ch == '\'') || (quote == 2 && ch == '"')) {
              this.position = (this.position + 1);
              // A closing quote ends the token as type 3 even when the text inside is empty.
              if (this.tokenType == -1) { this.tokenType = 3; }
              quote = 0;
              result = buffer.ToString();
              return result;
            } else {
              // After the escaped character is stored, the state returns to plain single or double
              // quoting.
              if (quote == 3) { quote = 1; }
              if (quote == 4) { quote = 2; }
              buffer.gE(ch);
              this.position = (this.position + 1);
              continue;
            }
          }

          // Whitespace is skipped without ending the current token, so "1 2" is read as the single
          // token "12".
          if (Char.IsWhiteSpace(ch)) {
            // space
          } else if (Char.IsDigit(ch) || ch == '.' || ch == '@') {
            if (this.tokenType == -1) { this.tokenType = 2; }
            if (this.tokenType == 2) {
              // A leading dot gets a zero in front, so ".5" is read as "0.5".
              if (ch == '.' && buffer.I() == 0) { buffer.gE('0'); }
              buffer.gE(ch);
            } else { 
              if (this.tokenType == 1) {
                result = buffer.ToString();
                return result;
              }
            }
          } else if (Char.IsLetter(ch)) { 
            if (this.tokenType == -1) { this.tokenType = 2; }
            // Letters continue a token already begun, which is how "@p12" is read as one token.
            if ((buffer.I() > 0)) {
              buffer.gE(ch);
            } else if (this.Consume("true")) { 
              result = "1";
              return result;
            } else if (this.Consume("false")) { 
              result = "0";
              return result;
            } else {
              buffer.gE(ch);
            }
          } else { 
            // Any other character starts an operator token if no token has been started yet.
            if (this.tokenType == -1) { this.tokenType = 1; }

            if (this.tokenType == 1) {
              // operator.
              buffer.gE(ch);
              switch (ch) {
                case '*':
                  ConsumeNext(buffer, '*');
                  break;

                case '<':
                  ConsumeNext(buffer, '=');
                  break;

                case '>':
                  ConsumeNext(buffer, '=');
                  break;

                case '=':
                  // '=' alone is not an operator; it must be followed by '=', '~' or '#'.
                  if (!(ConsumeNext(buffer, '=') || ConsumeNext(buffer, '~') || ConsumeNext(buffer, '#'))) { 
                    throw new ExpressionException(this.position + 1, "Unknown operator.");
                  }
                  break;

                case '!':
                  ConsumeNext(buffer, '=');
                  break;

                case '&':
                  ConsumeNext(buffer, '&');
                  break;

                case '|':
                  ConsumeNext(buffer, '|');
                  break;
              }
              // Moves past the operator's last character; ConsumeNext has already moved onto the
              // second one.
              this.position = this.position + 1;
              result = buffer.ToString();
              return result;
            } else if (this.tokenType == 2) {
              // operand.
              result = buffer.ToString();
              // An operator character ends a number token without being consumed, so the next call
              // starts with it.
              return result;
            }
          }
          // Advances past a character that was stored or skipped.
          this.position = this.position + 1;
        }
        // At the end of the text, whatever was collected is returned. With an empty buffer this
        // marks the end of input.
        result = buffer.ToString();
      }
      return result;
    }

    /// <summary>
    /// Index of the next character to read, used for error positions.
    /// </summary>
    public int GetPosition() { 
      int result = this.position;
      return result;
    }

    /// <summary>
    /// Type code of the last token returned by Next.
    /// </summary>
    public int GetTokenType() { 
      int result = this.tokenType;
      return result;
    }

    /// <summary>
    /// Consumes a word at the current position, ignoring case.
    /// </summary>
    private bool Consume(string word) {
      int length = word.Length;
      bool result;
      // Words running past the end of the text are not matched.
      if (!(this.text.Length < this.position + length)) {
        // Only the next word.Length characters are compared, so "trueX" matches "true" and X
        // starts a later token.
        if (AUB.k(this.text, this.position, this.position + length).ToLower().Equals(word.ToLower())) {
          this.position = this.position + length;
          result = true;
          return result;
        }
      }
      result = false;
      return result;
    }

    /// <summary>
    /// Appends the next character when it is the expected one.
    /// </summary>
    private bool ConsumeNext(AUm buffer, char expected) {
      bool result;
      if (this.position < this.text.Length) {
        // Looks at the character after the current one, which is the operator's first character.
        if (this.text[this.position + 1] == expected) {
          buffer.gE(expected);
          // The position moves onto the second character, and Next then moves past it.
          this.position++;
          result = true;
          return result;
        }
      }
      result = false;
      return result;
    }

  }

  /// <summary>
  /// Carries a character position with the message; -1 means the position is not yet known.
  /// </summary>
  internal class ExpressionException : Exception {
    /// <summary>
    /// position.
    /// </summary>
    private int position = 0;

    public ExpressionException(int position, string message) : base(message) {
      this.position = position;
    }

    /// <summary>
    /// Returns the position.
    /// </summary>
    public int GetPosition() {
      int result = this.position;
      return result;
    }

    /// <summary>
    /// Sets the position.
    /// </summary>
    public void SetPosition(int position) {
      this.position = position;
    }

  }

  /// <summary>
  /// Has no members, and its only constructor is private, so it cannot be instantiated from
  /// outside.
  /// </summary>
  internal class ExpressionSupport {
    private ExpressionSupport() { }
  }

}
