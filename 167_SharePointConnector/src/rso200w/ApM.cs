/*
 * Wraps an AKv lexer built from the query text. Each instance method forwards to one lexer method,
 * so all reading state lives in the lexer. App calls J() to move on and X() to read the token it
 * checks with O.
 */
namespace rso200w
{
    /// <summary>
    ///  Синтаксический анализатор запроса. Делегирует работу лексическому анализатору.
    /// </summary>
    public sealed class ApM
    {
        /// <summary>
        /// The escape character defaults to a backslash.
        /// </summary>
        public ApM(string text)
            : this(text, '\\')
        {
        }

        public ApM(string text, char escapeChar)
        {
            this.lexer = new AKv(text, escapeChar);
        }

        public bool e()
        {
            bool result = this.lexer.GS();
            return result;
        }

        public ApB X()
        {
            ApB token = this.lexer.U();
            return token;
        }

        public ApB[] B()
        {
            ApB[] tokens = this.lexer.f();
            return tokens;
        }

        public ApB J()
        {
            ApB token = this.lexer.N();
            return token;
        }

        public ApB d()
        {
            ApB token = this.lexer.S();
            return token;
        }

        /// <summary>
        /// Builds the lexer's exception without throwing it; callers such as App throw the returned
        /// value themselves.
        /// </summary>
        public System.Exception O(string message)
        {
            System.Exception error = this.lexer.v(message);
            return error;
        }

        public void p(string value)
        {
            this.lexer.w(value);
        }

        public void r(string value)
        {
            this.lexer.m(value);
        }

        /// <summary>
        /// Returns the int from the lexer's Y(); m passes an int to the lexer's i().
        /// </summary>
        public int O()
        {
            int position = this.lexer.Y();
            return position;
        }

        public void m(int position)
        {
            this.lexer.i(position);
        }

        public ApB a()
        {
            ApB token = this.lexer.X();
            return token;
        }

        public string C()
        {
            string text = this.lexer.C();
            return text;
        }

        public string m()
        {
            string text = this.lexer.G();
            return text;
        }

        public void G()
        {
            this.lexer.p();
        }

        /// <summary>
        /// Static, so no lexer is needed: formats the value and context through AKv.v.
        /// </summary>
        public static string C(Apv value, ABd context)
        {
            string text = AKv.v(value, context);
            return text;
        }

        private readonly AKv lexer;
    }
}
