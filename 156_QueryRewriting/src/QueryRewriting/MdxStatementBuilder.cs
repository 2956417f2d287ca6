namespace QueryRewriting
{
	internal partial class MdxStatementBuilder
		: RfcSoapConnection
	{
		/// <summary>
		/// Events go to T and are dropped when T is null.
		/// </summary>
		public override void OnLogMessage(int code, string message)
		{
			if (T != null)
			{
				T.d(code, message);
			}
		}

		public override void WriteLog(string message)
		{
			if (T != null)
			{
				T.D(message);
			}
		}

		public override void OnTableEnd(string tableName)
		{
			if (T != null)
			{
				T.zw(tableName);
			}
		}

		public override void OnFunctionOutput(byte[] data, string name, string type, string tableName, bool[] flags)
		{
			if (T != null)
			{
				T.dz(data, name, type, tableName, flags);
			}
		}

		/// <summary>
		/// Every piece of query state is cleared, so the next MDX build starts empty after a
		/// disconnect.
		/// </summary>
		private void ClearState()
		{
			this.U.W();
			Q.W();
			f.Clear();
			S.Clear();
			I.Clear();
			i.A();
			i.t(false);
			w.W();
			F.W();
			ent = 0;
			enu = 0;
			env = 0;
			e = 0;
			d = 0;
			L = 0;
			k = 0;
			u = 0;
			y = 0;
			b = 0;
			v = false;
			enw = false;
			enx = false;
			W.U();
			C.U();
			M.U();
			g.U();
			R.U();
		}

		public override int ResetAndDisconnect()
		{
			ClearState();
			return base.ResetAndDisconnect();
		}

		/// <summary>
		/// The cube name gets a "$" prefix unless it already starts with "/" or "$". Only finished
		/// column and row entries, and completed properties, are written.
		/// </summary>
		private void BuildMdx(Segment builder)
		{
			Segment fct = new Segment();
			if (!this.U.NI("/") && !this.U.F("$"))
			{
				fct.J("$");
			}
			fct.I(this.U.R());
			builder.J("SELECT {");
			bool flag = false;
			int i = 0;
			while (i < S.p())
			{
				FunctionState fcL = (FunctionState)S.U(i);
				if (fcL.IsFinished())
				{
					if (flag)
					{
						builder.I(",");
					}
					builder.I(fcL.GetValue());
					flag = true;
				}
				i++;
			}
			builder.I("} ON COLUMNS ");
			Segment fct2 = new Segment();
			flag = false;
			i = 0;
			while (i < f.p())
			{
				FunctionState fcL2 = (FunctionState)f.U(i);
				if (fcL2.IsFinished())
				{
					if (!flag)
					{
						fct2.I(fcL2.GetValue());
						fct2.I(".[LEVEL01].MEMBERS");
					}
					else
					{
						Segment fct3 = new Segment();
						fct3.I("CROSSJOIN(");
						fct3.I(fct2.R());
						fct3.I(",");
						fct3.I(fcL2.GetValue());
						fct3.I(".[LEVEL01].MEMBERS) ");
						fct2.J(fct3.R());
					}
					flag = true;
				}
				i++;
			}
			if (flag)
			{
				builder.I(", NON EMPTY ");
				builder.I(fct2.R());
			}
			flag = false;
			i = 0;
			while (i < f.p())
			{
				FunctionState fcL3 = (FunctionState)f.U(i);
				if (fcL3.IsFinished())
				{
					RowValues fPP = fcL3.GetParameters();
					int j = 0;
					while (j < fPP.p())
					{
						ReadState fcP = (ReadState)fPP.U(j);
						if (fcP.IsCompleted())
						{
							if (!flag)
							{
								// When L is above zero, MEMBER_CAPTION is requested ahead of the
								// first listed property.
								builder.I((this.L > 0) ? " DIMENSION PROPERTIES MEMBER_CAPTION, " : " DIMENSION PROPERTIES ");
								builder.I(fcL3.GetValue());
								builder.I(".");
								builder.I(fcP.GetOutput());
							}
							else
							{
								builder.I(", ");
								builder.I(fcL3.GetValue());
								builder.I(".");
								builder.I(fcP.GetOutput());
							}
							flag = true;
						}
						j++;
					}
				}
				i++;
			}
			// ON ROWS is added only if at least one row dimension was written.
			if (fct2.F() > 0)
			{
				builder.I(" ON ROWS ");
			}
			builder.I("FROM [");
			builder.I(fct.R());
			builder.I("] ");
			// Here flag means "no variable written yet", so " SAP VARIABLES " is emitted once,
			// before the first variable.
			flag = true;
			i = 0;
			while (i < I.p())
			{
				ResponseState fcO = (ResponseState)I.U(i);
				// Flag values 0 and 3 write each message as a condition with no variable name. Any
				// other value writes a single named variable and only does so when G of its value
				// is non-zero.
				if (fcO.GetFlags() == 0 || fcO.GetFlags() == 3)
				{
					RowValues fPP2 = fcO.GetMessages();
					if (fPP2.p() > 0)
					{
						if (flag)
						{
							builder.I(" SAP VARIABLES ");
						}
						int k = 0;
						while (k < fPP2.p())
						{
							TraceLog ftz = (TraceLog)fPP2.U(k);
							if (ftz.O() == 0)
							{
								builder.I(" INCLUDING ");
							}
							else
							{
								builder.I(" EXCLUDING ");
							}
							// Operator 6 is a range low:high. Values 2–5 and 1 become >, <, >=, <=
							// and <>. With a zero count the value is qualified by the footer, as
							// footer.[value].
							if (ftz.S() == 6)
							{
								if (fcO.GetCount() == 0)
								{
									builder.I(fcO.GetFooter());
									builder.I(".[");
									builder.I(ftz.k());
									builder.I("]:");
									builder.I(fcO.GetFooter());
									builder.I(".[");
									builder.I(ftz.q());
									builder.I("] ");
								}
								else
								{
									builder.I(" ");
									builder.I(ftz.k());
									builder.I(":");
									builder.I(ftz.q());
								}
							}
							else
							{
								if (ftz.S() == 2)
								{
									builder.I(" > ");
								}
								if (ftz.S() == 3)
								{
									builder.I(" < ");
								}
								if (ftz.S() == 4)
								{
									builder.I(" >= ");
								}
								if (ftz.S() == 5)
								{
									builder.I(" <= ");
								}
								if (ftz.S() == 1)
								{
									builder.I(" <> ");
								}
								if (fcO.GetCount() == 0)
								{
									builder.I(fcO.GetFooter());
									builder.I(".[");
									builder.I(ftz.k());
									builder.I("] ");
								}
								else
								{
									builder.I(" ");
									builder.I(ftz.k());
									builder.I(" ");
								}
							}
							k++;
						}
						flag = false;
					}
				}
				else
				{
					TraceLog ftz2 = fcO.GetLog();
					if (this.G(ftz2.k()) != 0)
					{
						if (flag)
						{
							builder.I(" SAP VARIABLES ");
						}
						builder.I("[");
						builder.I(fcO.GetHeader());
						builder.I("]");
						if (ftz2.O() == 0)
						{
							builder.I(" INCLUDING ");
						}
						else
						{
							builder.I(" EXCLUDING ");
						}
						if (ftz2.S() == 6)
						{
							if (fcO.GetCount() == 0)
							{
								builder.I(fcO.GetFooter());
								builder.I(".[");
								builder.I(ftz2.k());
								builder.I("]:");
								builder.I(fcO.GetFooter());
								builder.I(".[");
								builder.I(ftz2.q());
								builder.I("] ");
							}
							else
							{
								builder.I(" ");
								builder.I(ftz2.k());
								builder.I(":");
								builder.I(ftz2.q());
								builder.I(" ");
							}
						}
						else
						{
							if (ftz2.S() == 2)
							{
								builder.I(" > ");
							}
							if (ftz2.S() == 3)
							{
								builder.I(" < ");
							}
							if (ftz2.S() == 4)
							{
								builder.I(" >= ");
							}
							if (ftz2.S() == 5)
							{
								builder.I(" <= ");
							}
							if (ftz2.S() == 1)
							{
								builder.I(" <> ");
							}
							if (fcO.GetCount() == 0)
							{
								builder.I(fcO.GetFooter());
								builder.I(".[");
								builder.I(ftz2.k());
								builder.I("] ");
							}
							else
							{
								builder.I(" ");
								builder.I(ftz2.k());
								builder.I(" ");
							}
						}
						flag = false;
					}
				}
				i++;
			}
		}

		protected internal override string GetConfigValue(AttributeExpression attribute)
		{
			string result;
			if (attribute.NameEquals("UseNewOLAPBAPI"))
			{
				if (attribute.IsBare())
				{
					result = "" + v;
				}
				else
				{
					v = attribute.GetBool();
					result = "";
				}
			}
			else if (attribute.NameEquals("GenerateMDX"))
			{
				if (attribute.IsBare())
				{
					// A bare GenerateMDX rebuilds Q from scratch each time. Assigning a value is
					// ignored.
					Q.W();
					BuildMdx(Q);
					result = Q.R() + "";
				}
				else
				{
					result = "";
				}
			}
			else
			{
				result = base.GetConfigValue(attribute);
			}
			return result;
		}
	}
}
