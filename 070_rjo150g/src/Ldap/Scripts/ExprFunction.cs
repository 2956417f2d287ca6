/*
 * Implements EXPR: the first argument is expression text, turned into a CompiledExpression once
 * per distinct string and kept in this instance's cache, and any further arguments are copied into
 * a new array passed to E. Failures while building, and expression errors while evaluating, are
 * both reported as RsbException tagged EXPR.
 */
using System;

namespace Ldap.Scripts
{
    internal class ExprFunction : FunctionBase, IFunction
    {
        /// <summary>
        /// Keyed by the exact expression text, so strings differing only in spacing get separate
        /// entries; each instance has its own table.
        /// </summary>
        private LookupTable<string, CompiledExpression> cache = new LookupTable<string, CompiledExpression>();

        public string GetDescription()
        {
            string text = "<rsb:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.scripts.example/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></rsb:info>";
            return text;
        }
        public override string Evaluate(string[] args)
        {
            bool flag = args.Length < 1;
            checked
            {
                if (flag)
                {
                    throw ErrorFactory.c("EXPR", "You must set one parameter.", new object[0]);
                }
                string text = args[0];
                CompiledExpression expression = null;
                flag = this.cache.ContainsKey(text);
                if (flag)
                {
                    expression = this.cache.I(text);
                }
                else
                {
                    try
                    {
                        // Only successfully built expressions reach the cache, so a bad expression
                        // is rebuilt and fails again on every call.
                        expression = CompiledExpression.X(text);
                        this.cache.d(text, expression);
                    }
                    catch (Exception ex)
                    {
                        throw new RsbException("EXPR", Xor.Ek(ex));
                    }
                }
                // Holds the arguments after the expression; with only the expression given its
                // length is 0.
                string[] array = new string[args.Length - 1];
                ArrayHelper.U(args, 1, array, 0, args.Length - 1);
                string result;
                try
                {
                    result = expression.E(array);
                }
                catch (ExpressionError ex2)
                {
                    throw new RsbException("EXPR", Xor.Ek(ex2));
                }
                return result;
            }
        }
    }
}
