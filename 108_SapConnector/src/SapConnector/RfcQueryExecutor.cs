/*
 * Runs a stored query with selection criteria and writes one output row per result. Execute first
 * calls the inherited ApplyConnectionSettings, which creates Builder and fills Charset, LogPath
 * and Verbosity for later use. It then sets the workspace, query name and user group, turns the
 * five parallel Param* lists into criteria, applies an optional variant and runs the query. Each
 * result column is written under its original field name, and Builder.z() runs in finally on every
 * path.
 */
using System;

namespace SapConnector
{
	internal class RfcQueryExecutor : RfcConnectionSettings, IOperation
	{
		///<returns>XML string definition
		///</returns>
		public string GetDescription()
		{
			string description = "<rsb:info desc='Get columns and data from a table.'>" + ConnectorBase.M + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" + 
				"<input name='UserGroup' desc='The user group to return queries for.' required='true' />" + 
				"<input name='Queryname' desc='The name of the query.' required='true'/>" + 
				"<input name='Variant' desc='Variant value for the query.'/>" + 
				"<input name='Workspace' desc='The workspace to use when executing the query.' values='Global,Local' default='Global'/>" + 
				"<input name='Limit' desc='The maximum number of results to return.' default='100'/>" + 
				"<input name='ParamIndex#' desc='The index for the entered parameter.' />" + 
				"<input name='ParamUpperLimit#' desc='The upper limit for the entered parameter.'/>" + 
				"<input name='ParamLowerLimit#' desc='The lower limit for the entered parameter.'/>" + 
				"<input name='ParamRangeOption#' desc='The range option to use for the entered parameter.' values='EQ,NE,GT,LT,GE,LE,BT,NB,CP,NP'/>" + 
				"<input name='ParamName#' desc='The name for the entered parameter.'/>" + 
				"<output name='*' desc='The output column names will vary for each query.'/>" + 
				"</rsb:info>";
			return description;
		}
		
		///<summary>
		///Executes actual range option query within SAP.  First connects to the
		///backend server, then sets the query, user group, and selection
		///criteria.  Execution then occurs, with a read of the values,
		///and addition of them to the output
		///</summary>
		public void Execute(ActionContext context)
		{
			string userGroup;
			bool flag;
			{
				try
				{
					int index, paramIndex;
					string upperLimit, lowerLimit, rangeName;
					int rangeOption, row, column;
					
					ApplyConnectionSettings(context);
					{
						/// <summary> Set UserGroup</summary>
						userGroup = context.Sr("UserGroup");
						/// <summary> Check for workspace (if not set default to global)</summary>
						flag = HttpUtil.AK(context.Sr("Workspace"));
						// An empty Workspace selects the same value as "global", which is 1, and
						// "local" selects 0; any other text makes no nF call at all.
						if (flag)
						{
							Builder.nF(1);
						}
						else if (context.Sr("Workspace").ToLower().Equals("global"))
						{
							Builder.nF(1);
						}
						else if (context.Sr("Workspace").ToLower().Equals("local"))
						{
							Builder.nF(0);
						}
						/// <summary> Set query name</summary>
						Builder.nL(context.Sr("Queryname"));
						/// <summary> Set user group</summary>
						Builder.ny(userGroup);
					}
					// HasErrorDetails is cleared around each Builder step, so ErrorCode and
					// ErrorText, which are recorded through WriteIndexed, only count when they
					// were reported after the latest reset.
					HasErrorDetails = false;
					/// <summary> Sets the query flag on</summary>
					Builder.ll();
					HasErrorDetails = false;
					/// <summary> Check for Limit and set it</summary>
					flag = HttpUtil.AK(context.Sr("Limit"));
					if (!flag)
					{
						Builder.L(HttpUtil.Av(context.Sr("Limit")));
					}
					/// <summary> Set selection criteria values, then set query values</summary>
					if (!((context.Sj("ParamIndex") == context.Sj("ParamUpperLimit")) && (context.Sj("ParamUpperLimit") == context.Sj("ParamLowerLimit")) && (context.Sj("ParamLowerLimit") == context.Sj("ParamRangeOption")) && (context.Sj("ParamLowerLimit") == context.Sj("ParamName"))))
					{
						// All five Param lists must have equal counts, checked as a chain where
						// ParamName is compared with ParamLowerLimit; two ParamIndex values with
						// one ParamRangeOption fail here.
						throw MessageCatalog.CreateException("Execute Query", "An error occurred while reading the selection criteria.", new object[0]);
					}
					for (index = 0; index < context.Sj("ParamIndex"); index++)
					{
						// Entry index of each list together forms one criterion, and ParamIndex is
						// parsed to an integer with HttpUtil.Av.
						paramIndex = HttpUtil.Av(context.at("ParamIndex", index));
						upperLimit = context.at("ParamUpperLimit", index);
						lowerLimit = context.at("ParamLowerLimit", index);
						rangeName = context.at("ParamRangeOption", index);
						rangeOption = 0;
						flag = ((paramIndex < 0) || (paramIndex > Builder.V()));
						if (flag)
						{
							throw MessageCatalog.CreateException("Execute Query", "The specified parameter {0} is not recognized as a valid selection criteria.", new object[] { context.Sr("ParamName") });
						}
						// Codes run EQ=0, NE=1, GT=2, LT=3, GE=4, LE=5, BT=6, NB=7, CP=8, NP=9,
						// matching the descriptor's values list; matching is case-sensitive, and
						// unknown text keeps the EQ code 0.
						flag = rangeName.Equals("EQ");
						if (flag)
						{
							rangeOption = 0;
						}
						else
						{
							flag = rangeName.Equals("NE");
							if (flag)
							{
								rangeOption = 1;
							}
							else
							{
								flag = rangeName.Equals("GT");
								if (flag)
								{
									rangeOption = 2;
								}
								else
								{
									flag = rangeName.Equals("LT");
									if (flag)
									{
										rangeOption = 3;
									}
									else
									{
										flag = rangeName.Equals("GE");
										if (flag)
										{
											rangeOption = 4;
										}
										else
										{
											flag = rangeName.Equals("LE");
											if (flag)
											{
												rangeOption = 5;
											}
											else
											{
												flag = rangeName.Equals("BT");
												if (flag)
												{
													rangeOption = 6;
												}
												else
												{
													flag = rangeName.Equals("NB");
													if (flag)
													{
														rangeOption = 7;
													}
													else
													{
														flag = rangeName.Equals("CP");
														if (flag)
														{
															rangeOption = 8;
														}
														else
														{
															flag = rangeName.Equals("NP");
															if (flag)
															{
																rangeOption = 9;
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
						// For each criterion, nX receives the parsed index before t receives the
						// upper limit, lower limit and range code.
						Builder.nX(paramIndex);
						Builder.t(upperLimit, lowerLimit, rangeOption, 0);
					}
					if (HttpUtil.AK(context.Sr("Variant")) == false)
					{
						Builder.nP(HttpUtil.An(context.Sr("Variant")));
					}
					HasErrorDetails = false;
					/// <summary> Execute the query</summary>
					Builder.lB();
					HasErrorDetails = false;
					// Trace lines need a log path and a Verbosity of at least 3; per-value traces
					// are written only for row 0.
					if (((LogPath != null) && (LogPath.Length > 0)) && (Verbosity >= 3))
					{
						TraceLogger.B(LogPath).V(3, "Executed query " + context.Sr("Queryname") + ", found " + Builder.K() + " results.");
					}
					/// <summary> Read values from the internal table and add them to the rowset through a loop</summary>
					for (row = 0; row < Builder.K(); row++)
					{
						Builder.no(row);
						for (column = 0; column < Builder.O(); column++)
						{
							string value = "";
							// A null or empty Charset picks HttpUtil.AD, and any other charset
							// picks HttpUtil.YA; the output name is the trimmed
							// QueryFieldsOriginalName[column] text passed through HttpUtil.Am.
							if ((System.String.ReferenceEquals(this.Charset, null) == false) && (System.String.Compare(this.Charset, "") != 0))
							{
								value = HttpUtil.YA(Builder.ng(column), this.Charset);
								context.au(HttpUtil.Am(Builder.nB("QueryFieldsOriginalName[" + column + "]").Trim()), value);
							}
							else
							{
								value = HttpUtil.AD(Builder.ng(column));
								context.au(HttpUtil.Am(Builder.nB("QueryFieldsOriginalName[" + column + "]").Trim()), value);
							}
							if (((row == 0) && (LogPath != null) && (LogPath.Length > 0)) && (Verbosity >= 3))
							{
								TraceLogger.B(LogPath).V(3, "Found result value \"" + value + "\", for SAP Query column [" + Builder.nB("QueryFieldsOriginalName[" + column + "]").Trim() + "].");
							}
						}
						context.HS();
					}
				}
				catch (System.Exception ex)
				{
					String message;
					message = ex.Message;
					// A message containing NO_DATA_SELECTED is swallowed, so rows already written
					// stay and the call ends quietly. Any other error, including the criteria
					// checks above, becomes a catalog error with the recorded code and text when
					// HasErrorDetails is set and RFCUrl is present. Otherwise it becomes a
					// TestFailureException carrying the original message.
					if (message.IndexOf("NO_DATA_SELECTED") == -1)
					{
						flag = HasErrorDetails && ! HttpUtil.AK(context.Sr("RFCUrl"));
						if (flag)
						{
							throw MessageCatalog.CreateException("Execute Query", "ERROR: {0}. Message: {1}", new object[] { ErrorCode, ErrorText });
						}
						throw new TestFailureException(message);
					}
				}
				finally
				{
					Builder.z();
				}
			}
		}
		
		public RfcQueryExecutor() : base()
		{
		}
	}
}
