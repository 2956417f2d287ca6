/*
 * Base for single-argument aggregate functions that describes each aggregate's result column. A
 * subclass fixes its name and a result type code. When that code is -99, BuildAggregate derives
 * the type from the one argument binding, preferring its value source over its expression, then
 * adjusts it by function name. Evaluate stays abstract, and the aggregate flag is only stored and
 * reported.
 */
namespace DataProvider
{
	
	
	internal abstract class AggregateFunction2:ScalarFunction
	{
		public abstract override System.Object Evaluate(FormulaContext context, System.Object[] values);
		
		private bool isAggregate;
		
		public AggregateFunction2(System.String name, int type, bool aggregate):base(name, type, 1, 1)
		{
			isAggregate = aggregate;
		}
		
		public override bool RequiresRow()
		{
			bool result = true;
			return result;
		}
		
		public override IBinding BuildAggregate(IBinding[] arguments)
		{
			// The type starts from GetArgumentCount(); the -99 check below treats that value as a
			// marker that the result type must come from the argument.
			int type = GetArgumentCount();
			
			if (type == - 99 && HasFilter())
			{
				// Exactly one argument binding is accepted once the type has to be derived; any
				// other count raises a Function error naming the function.
				if (arguments.Length != 1)
				{
					string category = "Function";
					string message = "Wrong list of parameters in the aggregate function {0}";
					object[] messageArgs = new object[1];
					messageArgs[0] = GetName();
					
					throw ErrorMessages2.CreateException(category, ErrorMessages2.FormatMessage(message, messageArgs), new object[0]);
				}
                else if (arguments[0].GetValueSource() != null) {
                    SqlValue value = arguments[0].GetValueSource();
                    type = value.GetTypeCode();
                }
                else if (arguments[0].GetExpression() != null) {
                    ConnectionSettings5 expression = arguments[0].GetExpression();
                    type = expression.GetPort();
                }
				
				// SUM widens: argument code 14 becomes 11, and 10 or 11 become 12; other codes
				// pass through, e.g. 7 stays 7.
				if (StringUtil.tA("SUM", GetName()))
				{
					switch (type)
					{
						
						case 14: 
							type = 11;
							break;
						
						case 10: 
						case 11: 
							type = 12;
							break;
						}
				}
				else if (StringUtil.tA("AVG", GetName()) || StringUtil.tA("MEDIAN", GetName()))
				{
					// AVG and MEDIAN keep codes 5, 6, 7 and 17 and map every other code to 8, so
					// an argument of code 11 yields 8.
					switch (type)
					{
						
						case 5: 
						case 6: 
						case 7: 
						case 17: 
							break;
						
						default: 
							type = 8;
							break;
						}
				}
				else if (StringUtil.tA("COUNT", GetName()))
				{
					type = 11;
				}
			}
			
			// The result is a FunctionNode with no value source, whose settings carry the function
			// name, the resolved type, and length, precision and scale of 0.
			IBinding binding = new FunctionNode(new ExtendedSettings(- 1, "", "", "", "", GetName(), GetName(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			
			return binding;
		}
		
		public override bool HasFilter()
		{
			bool result = true;
			return result;
		}
		
		public override bool IsAggregate()
		{
			bool result = isAggregate;
			return result;
		}
	}
}
