/*
 * Wraps one Lexer built from the given text, with LexOptions if supplied. Each instance method
 * forwards a single call to that lexer and returns the result unchanged, so all reads and position
 * changes act on the same lexer. No other state is kept here.
 */
using System;
namespace DataProviders
{
	public sealed class TokenReader
    {
        private readonly Lexer lexer;
        public TokenReader(string text)
        {
            this.lexer = new Lexer(text);
        }
        public TokenReader(string text, LexOptions options)
        {
            this.lexer = new Lexer(text, options);
        }
        public bool HasNext()
        {
            bool result = this.lexer.m();
            return result;
        }
        public Token PeekToken()
        {
            Token result = this.lexer.v();
            return result;
        }
        public Token[] PeekTokens(int count)
        {
            Token[] result = this.lexer.N(count);
            return result;
        }
        public Token ReadToken()
        {
            Token result = this.lexer.B();
            return result;
        }
        public Token ReadLast()
        {
            Token result = this.lexer.U();
            return result;
        }
        /// <summary>
        /// Forwards to lexer.Xy and returns the Exception without throwing it, so callers must
        /// throw it themselves.
        /// </summary>
        public Exception CreateError(string message)
        {
            Exception result = this.lexer.Xy(message);
            return result;
        }
        public void Expect(string value)
        {
            this.lexer.X(value);
        }
        public void SkipUntil(string value)
        {
            this.lexer.Q(value);
        }
        public int GetPosition()
        {
            int result = this.lexer.l();
            return result;
        }
        public int GetDepth()
        {
            int result = this.lexer.C();
            return result;
        }
        /// <summary>
        /// Passes the position to lexer.Xc; GetPosition reads back through lexer.l.
        /// </summary>
        public void SetPosition(int position)
        {
            this.lexer.Xc(position);
        }
        public Token GetCurrent()
        {
            Token result = this.lexer.K();
            return result;
        }
        public string GetRemaining()
        {
            string result = this.lexer.A();
            return result;
        }
        public string GetText()
        {
            string result = this.lexer.P();
            return result;
        }
        public void Consume()
        {
            this.lexer.G();
        }
        /// <summary>
        /// Static: forwards descriptor and options to the static Lexer.Q and needs no reader
        /// instance or text.
        /// </summary>
        public static string Format(LiteralFactory descriptor, FormatOptions options)
        {
            string result = Lexer.Q(descriptor, options);
            return result;
        }
    }
}
