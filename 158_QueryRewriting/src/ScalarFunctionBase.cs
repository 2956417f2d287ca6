using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// This is the base class for scalar functions. It holds a name, a result type code and
	/// inclusive argument bounds. BindArguments folds a call into a literal when every argument is
	/// a literal, and otherwise builds a FunctionExpression that carries the name and type.
	/// Subclasses call the protected helpers from Invoke to check argument counts, test for null
	/// arguments, drop NaN or infinite doubles, read a boolean setting and obtain a date-time
	/// value.
	/// </summary>
	internal abstract class ScalarFunctionBase : ConnectionFunction
	{
		public abstract object Invoke(EvaluationContext context, object[] args);

		public ScalarFunctionBase(string name, int resultType, int minArgs, int maxArgs)
		{
			this.name = name;
			this.resultType = resultType;
			this.minArgs = minArgs;
			this.maxArgs = maxArgs;
		}

		public string GetName()
		{
			return this.name;
		}

		public virtual int[] GetArgumentTypes()
		{
			return null;
		}

		/// <summary>
		/// Despite its name, the method returns the result type code from the constructor and
		/// ignores args. BindArguments uses that code as the type of the expression it builds.
		/// </summary>
		public virtual int GetArgumentCount(object[] args)
		{
			return this.resultType;
		}

		public virtual bool IsNullPropagating()
		{
			return false;
		}

		public int GetMaxArgs()
		{
			return this.maxArgs;
		}

		public int GetMinArgs()
		{
			return this.minArgs;
		}

		public virtual bool IsDeterministic()
		{
			return true;
		}

		public virtual bool IsDistinct()
		{
			return false;
		}

		public virtual bool RequiresTypeInference()
		{
			return false;
		}

		public virtual ExpressionNode BindArguments(ExpressionNode[] args)
		{
			int literalCount = 0;
			// The scan stops at the first argument that is null or not a literal, so literalCount
			// equals args.Length only when every argument is a literal.
			while (literalCount < args.Length && args[literalCount] != null && args[literalCount].lm() != null)
			{
				literalCount++;
			}
			// An empty argument list is never folded. Folding with zero arguments would call
			// Invoke on functions such as SCOPE_IDENTITY, which read a live context.
			if (args.Length == literalCount && args.Length != 0)
			{
				object[] values = new object[args.Length];
				for (int k = 0; k < args.Length; k++)
				{
					values[k] = SqlHelpers.ToClrValue(args[k].lm());
				}
				// Folding passes a null context, so an Invoke that dereferences its context fails
				// here.
				object value = this.Invoke(null, values);
				return new FunctionExpression(null, new LiteralValue(this.GetArgumentCount(args), value, (ITransaction)null));
			}
			return new FunctionExpression(new ErrorInfo(-1, "", "", "", "", this.GetName(), this.GetName(), this.GetArgumentCount(args), 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		protected void ValidateArgumentCount(object[] args)
		{
			int num = (args == null) ? 0 : args.Length;
			// When min and max are equal, only fixed counts of 0, 1, 2, 3, 4, 5, 7 and 8 raise an
			// error here. For example, a one-argument function given two arguments throws "You
			// must set one parameter".
			if (this.minArgs == this.maxArgs)
			{
				if (this.minArgs == 0 && num != 0)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': No parameters are accepted.", new object[]
					{
						this.GetName()
					});
				}
				if (this.minArgs == 1 && num != 1)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': You must set one parameter.", new object[]
					{
						this.GetName()
					});
				}
				if (this.minArgs == 2 && num != 2)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': Two parameters are required.", new object[]
					{
						this.GetName()
					});
				}
				if (this.minArgs == 7 && num != 7)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': You must set seven parameters.", new object[]
					{
						this.GetName()
					});
				}
				if (this.minArgs == 4 && num != 4)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': You must set four parameters.", new object[]
					{
						this.GetName()
					});
				}
				if (this.minArgs == 3 && num != 3)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': You must set three parameters.", new object[]
					{
						this.GetName()
					});
				}
				if (this.minArgs == 5 && num != 5)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': You must set five parameters.", new object[]
					{
						this.GetName()
					});
				}
				if (this.minArgs == 8 && num != 8)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': Eight parameters are required.", new object[]
					{
						this.GetName()
					});
				}
			}
			else
			{
				// A bound of -1 disables that side of the check. For example, CASE with bounds 1
				// to 255 rejects zero arguments and also rejects 256.
				if (this.minArgs > -1 && num < this.minArgs)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': You must set {1} to {2} parameters.", new object[]
					{
						this.GetName(),
						this.minArgs,
						this.maxArgs
					});
				}
				if (this.maxArgs > -1 && num > this.maxArgs)
				{
					throw FunctionErrors.CreateException("Function", "Function '{0}': You must set {1} to {2} parameters.", new object[]
					{
						this.GetName(),
						this.minArgs,
						this.maxArgs
					});
				}
			}
		}

		protected bool AllArgumentsValid(object[] args, bool checkValues)
		{
			// The count check runs first and throws on a bad count, before any value is looked at.
			this.ValidateArgumentCount(args);
			if (checkValues && args != null)
			{
				foreach (object arg in args)
				{
					// The loop returns false as soon as one argument fails IsValidArgument, and it
					// returns true when checkValues is false.
					if (!this.IsValidArgument(arg))
					{
						return false;
					}
				}
			}
			return true;
		}

		protected bool IsValidArgument(object value)
		{
			// The method returns true only for null or for a LiteralValue whose kind is Null.
			return value == null || (value is LiteralValue && ((LiteralValue)value).r() == LiteralKind.Null);
		}

		protected object ToNullableDouble(double value)
		{
			// NaN and both infinities become null, so 1.0 / 0.0 gives null, while 2.5 is returned
			// boxed.
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				return null;
			}
			return value;
		}

		protected bool GetBooleanProperty(ConfigReader reader, ConnectionFlag key, bool defaultValue)
		{
			object obj = reader.yc(key);
			bool result;
			// A missing value, or one that is not a boolean, falls back to defaultValue.
			if (obj is bool)
			{
				result = (bool)obj;
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}

		protected DateTimeParameterValue GetOrConvertNode(EvaluationContext context, object value, DateTimeParameterValue defaultValue)
		{
			if (value is DateTimeParameterValue)
			{
				// A DateTimeParameterValue is passed through su() and returned. Any other value
				// goes with defaultValue to context.gm().pb, so the context must not be null on
				// that path.
				return (DateTimeParameterValue)((DateTimeParameterValue)value).su();
			}
			return context.gm().pb(value, defaultValue);
		}

		private readonly string name;

		private readonly int resultType;

		private readonly int minArgs;

		private readonly int maxArgs;

		/// <summary>
		/// This converter is shared by every scalar function through a single static instance.
		/// </summary>
		protected static EncodingHelper ValueConverter = new EncodingHelper();
	}
}
