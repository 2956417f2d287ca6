/*
 * Pairs a token with an expression and caches the token's l text in Text at construction.
 */
namespace	App.Session

{
	/// <summary>
	/// Column definition.
	/// </summary>
	internal class ExpressionBinding
	{
		public gI Token;
		public string Text = "";
		public QM Expression;

		public ExpressionBinding( gI token, QM expression )
		{
			Token = token;
			Text = token.l;
			Expression = expression;
		}
	}
}
