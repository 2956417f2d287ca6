/*
 * Implements an EXPR function that evaluates an expression string. The first argument is parsed
 * into an ExpressionNode tree, and any further arguments are copied into a separate array and
 * passed to the tree's GetValue. Both parse errors and evaluation errors are rethrown as
 * FunctionException.
 */
using System;
using System.Collections.Generic;

namespace fn240G
{
	internal class EXPR : FunctionBase, IDynamic {
		/// <summary>
		/// Per-instance cache of parsed trees, keyed by expression text, so repeated calls with the
		/// same text skip parsing. Text that fails to parse is not stored, so it is parsed again on
		/// every call.
		/// </summary>
		private SortedList<string, ExpressionNode> lookup = new SortedList<string, ExpressionNode>();

		public string Info() {
			string str = "<rsb:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length < 1) {
				throw FnTextAlert.CreateError("EXPR", "You must set one parameter.");
			}
			String expression = parameters[0];
			ExpressionNode root = null;
			if (this.lookup.ContainsKey(expression)) {
				root = this.lookup[expression];
			} else {
				try {
					root = ExpressionNode.BuildTree(expression);
					this.lookup.Add(expression, root);
				}
				catch (System.Exception e) {
					throw new FunctionException("EXPR", Utils.GetMessage(e));
				}
			}
			String[] ps = new String[parameters.Length - 1];
			SystemUtils.Arraycopy(parameters, 1, ps, 0, parameters.Length - 1);
			String ret;
			try {
				ret = root.GetValue(ps);
			}
			catch (ExpressionException e) {
				throw new FunctionException("EXPR", Utils.GetMessage(e));
			}
			return ret;
		}
	}
}
