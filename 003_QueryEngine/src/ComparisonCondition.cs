/*
 * Models a binary predicate: a comparison, IS or IS NOT, LIKE with an optional escape expression,
 * a custom operator text, or the constant FALSE. It evaluates in memory when both operands are
 * resolved, returning Boolean DataValues built from "TRUE" and "FALSE" text, or the null DataValue
 * when unresolved. Ordering operators compare both sides as integers only, and every other
 * operator evaluates to FALSE. ParseOperator and GetOperatorText convert between operator symbols
 * and ToggleFlag values.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal class ComparisonCondition : Condition
	{

		private readonly SqlExpression left;
		private readonly ToggleFlag op;
		private readonly SqlExpression right;
		private readonly string customOperator;
		private readonly SqlExpression escape;

		public ComparisonCondition(SqlExpression left, ToggleFlag op, string customOperator, SqlExpression right) : this(left, op, customOperator, right, null)
		{
		}

		public ComparisonCondition(SqlExpression left, ToggleFlag op, SqlExpression right) : this(left, op, null, right)
		{
		}

		/// <summary>
		/// Custom form: op is fixed to ToggleFlag.Custom, so GetOperatorText returns the given
		/// text.
		/// </summary>
		public ComparisonCondition(SqlExpression left, string customOperator, SqlExpression right) : this(left, ToggleFlag.Custom, customOperator, right)
		{
		}

		public ComparisonCondition(SqlExpression left, ToggleFlag op, string customOperator, SqlExpression right, SqlExpression escape)
		{
			this.left = left;
			this.op = op;
			this.customOperator = customOperator;
			this.right = right;
			this.escape = escape;
		}

		/// <summary>
		/// LIKE form: the third expression becomes the escape, and no custom operator text is kept.
		/// </summary>
		public ComparisonCondition(SqlExpression left, SqlExpression right, SqlExpression escape) : this(left, ToggleFlag.Like, null, right, escape)
		{
		}

		public override bool IsBoolean()
		{
			bool isBoolean = true;
			return isBoolean;
		}

		public override void Prepare()
		{
		}

		/// <summary>
		/// Resolved when both operands exist and each is resolved. If either operand is missing,
		/// only the FALSE operator counts as resolved, since it needs no operands. Two present
		/// operands with one unresolved give false.
		/// </summary>
		public override bool IsResolved()
		{
			bool resolved;
			bool flag = left != null && right != null;
			if (flag)
			{
				flag = !left.IsResolved() || !right.IsResolved();
				if (!flag)
				{
					resolved = true;
					return resolved;
				}
			}
			else
			{
				flag = !(ToggleFlag.False == op);
				if (!flag)
				{
					resolved = true;
					return resolved;
				}
			}
			resolved = false;
			return resolved;
		}

		public override DataValue Evaluate()
		{
			bool flag = IsResolved();

			if (flag)
			{
				int leftNumber = 0;
				int rightNumber = 0;
				DataValue result;
				DataValue trueValue = new DataValue(ParameterDirection2.Boolean, "TRUE");
				DataValue falseValue = new DataValue(ParameterDirection2.Boolean, "FALSE");
				// FALSE ignores its operands entirely.
				flag = ToggleFlag.False == op;
				if (flag)
				{
					result = falseValue;
				}
				else
				{
					// For IS and IS NOT, the type of the right operand picks the test. A Null
					// right side checks whether the left raw value is null, so x IS NOT NULL with
					// a left value of 5 gives TRUE. A Boolean right side compares both sides'
					// GetBool(false) results. Any other right type gives FALSE.
					flag = ToggleFlag.Is == op || ToggleFlag.IsNot == op;
					if (flag)
					{
						try
						{
							ParameterDirection2 type = right.Evaluate().GetDataType();
							flag = type == ParameterDirection2.Null;
							if (flag)
							{
								object value = left.Evaluate().GetRawValue();
								flag = ToggleFlag.IsNot == op;
								if (flag)
								{
									result = ((value != null) ? trueValue : falseValue);
								}
								else
								{
									result = ((value == null) ? trueValue : falseValue);
								}
							}
							else
							{
								flag = type == ParameterDirection2.Boolean;
								if (flag)
								{
									bool boolValue = left.Evaluate().GetBool(false);
									bool rightBool = right.Evaluate().GetBool(false);
									flag = ToggleFlag.IsNot == op;
									if (flag)
									{
										result = ((boolValue != rightBool) ? trueValue : falseValue);
									}
									else
									{
										result = ((boolValue == rightBool) ? trueValue : falseValue);
									}
								}
								else
								{
									result = falseValue;
								}
							}
						}
						catch (Exception)
						{
							// Any exception while evaluating either side turns the IS test into
							// FALSE instead of propagating.
							result = falseValue;
						}
					}
					else
					{
						try
						{
							// Both sides are read with GetInt(0). For example, left 7 and right 3
							// under Greater give TRUE. An exception reading either side returns
							// FALSE before any operator is checked.
							leftNumber = left.Evaluate().GetInt(0);
							rightNumber = right.Evaluate().GetInt(0);

						}
						catch (Exception)
						{
							return falseValue;
						}
						flag = (op == ToggleFlag.Equal);
						if (flag)
						{
							return (leftNumber == rightNumber) ? trueValue : falseValue;
						}
						flag = (op == ToggleFlag.GreaterOrEqual);
						if (flag)
						{
							return (leftNumber >= rightNumber) ? trueValue : falseValue;
						}
						flag = (op == ToggleFlag.Greater);
						if (flag)
						{
							return (leftNumber > rightNumber) ? trueValue : falseValue;
						}
						flag = (op == ToggleFlag.LessOrEqual);
						if (flag)
						{
							return (leftNumber <= rightNumber) ? trueValue : falseValue;
						}
						flag = (op == ToggleFlag.Less);
						if (flag)
						{
							return (leftNumber < rightNumber) ? trueValue : falseValue;
						}
						flag = (op == ToggleFlag.NotEqual);
						if (flag)
						{
							return ((leftNumber != rightNumber) ? trueValue : falseValue);
						}
						// LIKE, IN, NOT IN, CONTAINS, custom and None operators all land here and
						// evaluate to FALSE.
						result = falseValue;
					}
				}
				return result;
			}
			// An unresolved condition yields the null DataValue rather than a Boolean.
			return DataValue.GetNullValue();
		}

		public SqlExpression Left()
		{
			SqlExpression value = left;
			return value;
		}

		public SqlExpression Right()
		{
			SqlExpression value = right;
			return value;
		}

		public bool IsLeftBoolean()
		{
			bool isBoolean = ParameterKind.s(left);
			return isBoolean;
		}

		public bool IsRightBoolean()
		{
			bool isBoolean = ParameterKind.s(right);
			return isBoolean;
		}

		/// <summary>
		/// The NamedExpression check comes first. Otherwise, when ParameterKind.s(left) holds, left
		/// is cast to ColumnDefinition2 and its y() result is returned; any other left side gives
		/// null.
		/// </summary>
		public string LeftName()
		{
			string result;
			bool flag = left is NamedExpression;
			if (flag)
			{
				result = ((NamedExpression)left).Name();
			}
			else
			{
				flag = ParameterKind.s(left);
				if (flag)
				{
					result = ((ColumnDefinition2)left).y();
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		public ToggleFlag GetOperator()
		{
			ToggleFlag value = op;
			return value;
		}

		public string GetCustomOperator()
		{
			string value = customOperator;
			return value;
		}

		public SqlExpression Escape()
		{
			SqlExpression value = escape;
			return value;
		}

		/// <summary>
		/// Maps the operator back to SQL text. NotEqual is always written as "!=", so a condition
		/// parsed from "&lt;&gt;" renders as "!=". Custom returns the stored text, and None or any
		/// unlisted flag returns null.
		/// </summary>
		public string GetOperatorText()
		{
			string result;
			bool flag = ToggleFlag.Equal == op;
			if (flag)
			{
				result = "=";
			}
			else
			{
				flag = ToggleFlag.GreaterOrEqual == op;
				if (flag)
				{
					result = ">=";
				}
				else
				{
					flag = ToggleFlag.Greater == op;
					if (flag)
					{
						result = ">";
					}
					else
					{
						flag = ToggleFlag.LessOrEqual == op;
						if (flag)
						{
							result = "<=";
						}
						else
						{
							flag = ToggleFlag.Less == op;
							if (flag)
							{
								result = "<";
							}
							else
							{
								flag = ToggleFlag.NotEqual == op;
								if (flag)
								{
									result = "!=";
								}
								else
								{
									flag = ToggleFlag.Like == op;
									if (flag)
									{
										result = "LIKE";
									}
									else
									{
										flag = ToggleFlag.IsNot == op;
										if (flag)
										{
											result = "IS NOT";
										}
										else
										{
											flag = ToggleFlag.Is == op;
											if (flag)
											{
												result = "IS";
											}
											else
											{
												flag = ToggleFlag.False == op;
												if (flag)
												{
													result = "FALSE";
												}
												else
												{
													flag = ToggleFlag.In == op;
													if (flag)
													{
														result = "IN";
													}
													else
													{
														flag = ToggleFlag.NotIn == op;
														if (flag)
														{
															result = "NOT IN";
														}
														else
														{
															flag = ToggleFlag.Custom == op;
															if (flag)
															{
																result = customOperator;
															}
															else
															{
																flag = ToggleFlag.Contains == op;
																if (flag)
																{
																	result = "CONTAINS";
																}
																else
																{
																	result = null;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public override void Accept(IVisitor visitor)
		{
			visitor.OnProcedureVisit(this);
		}

		/// <summary>
		/// The clone shares the operand and escape expressions with the original rather than
		/// cloning them.
		/// </summary>
		public override object Clone()
		{
			object result = new ComparisonCondition(left, op, customOperator, right, escape);
			return result;
		}

		/// <summary>
		/// Recognises only symbolic comparisons, plus CONTAINS through MetadataHelper.HH. "!=" and
		/// "&lt;&gt;" both give NotEqual and "&lt;=&gt;" gives Equal. Anything else, including LIKE
		/// or IS, gives None.
		/// </summary>
		public static ToggleFlag ParseOperator(string text)
		{
			bool flag = "=".Equals(text);
			ToggleFlag result;
			if (flag)
			{
				return ToggleFlag.Equal;
			}
			flag = ">".Equals(text);
			if (flag)
			{
				return ToggleFlag.Greater;
			}
			flag = ">=".Equals(text);
			if (flag)
			{
				return ToggleFlag.GreaterOrEqual;
			}
			flag = "<".Equals(text);
			if (flag)
			{
				return ToggleFlag.Less;
			}
			flag = "<=".Equals(text);
			if (flag)
			{
				return ToggleFlag.LessOrEqual;
			}
			flag = "=".Equals(text);
			if (flag)
			{
				return ToggleFlag.Equal;
			}
			flag = "!=".Equals(text);
			if (flag)
			{
				return ToggleFlag.NotEqual;
			}
			flag = "<>".Equals(text);
			if (flag)
			{
				return ToggleFlag.NotEqual;
			}
			flag = "<=>".Equals(text);
			if (flag)
			{
				return ToggleFlag.Equal;
			}
			flag = MetadataHelper.HH("CONTAINS", text);
			if (flag)
			{
				result = ToggleFlag.Contains;
			}
			else
			{
				result = ToggleFlag.None;
			}
			return result;
		}
	}
}
