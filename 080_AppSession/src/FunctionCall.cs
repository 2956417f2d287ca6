/*
 * Models a function call as a SelectColumn whose Arguments hold nested FunctionCall objects, plain
 * SelectColumn references or gI tokens. ToSql renders the call recursively, with a separate layout
 * for CAST. GetExpressions returns only the SelectColumn arguments, which include nested calls
 * since FunctionCall derives from SelectColumn. BuildColumnName derives a name from the call and
 * its column arguments.
 */
using System;

namespace App.Session
{
	internal class FunctionCall : SelectColumn
	{
		public CertList Arguments = new CertList();
		private TextBuilder buffer = new TextBuilder();

		public FunctionCall(String name) : base(name) { this.u = Qc.ReturnValue; }

		public override SelectColumn CreateCopy()
		{
			FunctionCall copy = new FunctionCall("");
			copy.r = this.r;
			copy.D = this.D;
			copy.N = this.N;
			copy.W = this.W;
			copy.Arguments = new CertList(this.Arguments);
			copy.u = Qc.ReturnValue;
			return copy;
		}

		public String ToSql(QX context)
		{
			buffer.E(0);
			buffer.uy(D);
			buffer.uy("(");
			// CAST special.
			if ( StringUtil.U( D, "CAST" ) )
			{
				SelectColumn column;
				column = (SelectColumn)Arguments.B(0);
				if (column is FunctionCall) 
					buffer.uy(((FunctionCall)column).ToSql(context));
				else
					buffer.uy(context.j(column.D));
				buffer.uy(" AS ").uy(Arguments.B(1) );
				if ( !Arguments.B(2).Equals("-1") )
					buffer.uy("(").uy(Arguments.B(2)).uy(")");
			}
			else 
				for (int i = 0; i < Arguments.i(); i++)
				{
					if (i > 0) buffer.uy(",");
					Object argument = Arguments.B(i);

					if (argument is FunctionCall)
					{
						FunctionCall call = (FunctionCall)argument;
						buffer.uy(call.ToSql(context));
					}
					else if (argument is SelectColumn)
					{
						SelectColumn column = (SelectColumn)argument;
						buffer.uy(context.j(column.D));
					}
					else
					{
						gI token = (gI)argument;
						if (token.bdz == gW.AK)
							buffer.uy("'" + token.l.Replace("'", "''") + "'");
						else if (token.bdz == gW.p)
							buffer.uy(token.l);
						else if (token.I)
							buffer.uy("\"" + token.l.Replace("\"", "\"\"") + "\"");
						else
							buffer.uy(token.l);
					}
				}
			buffer.uy(")");
			return buffer.ToString();
		}

		public ItemList<SelectColumn> GetExpressions()
		{
			ItemList<SelectColumn> result = new ItemList<SelectColumn>();
			foreach (Object argument in this.Arguments) {
				if  ( argument is SelectColumn ) 
					result.Add( (SelectColumn) argument );
			}
			return result;
		}

		/// <summary>
		/// Example: SUM(price) gives SUM_price, and ROUND(SUM(price), 2) gives ROUND_SUM_price
		/// because token arguments add nothing to the name.
		/// </summary>
		public static String BuildColumnName(FunctionCall call)
		{
			TextBuilder builder = new TextBuilder();
			builder.uy(call.D);
			for (int i = 0; i < call.Arguments.i(); i++)
			{
				Object argument = call.Arguments.B(i);
				if (argument is FunctionCall)
					builder.uy("_" + BuildColumnName((FunctionCall)argument));
				else if (argument is SelectColumn )
					builder.uy( "_" + ((SelectColumn)argument ).D );
			}
			return builder.ToString();
		}
	}
}
