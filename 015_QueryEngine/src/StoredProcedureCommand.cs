/*
 * Runs a stored procedure call. ResolveStatement binds and checks parameters first, then either
 * evaluates a built-in procedure locally from its .rsb description or passes the call to the
 * transaction from q(). Name parts come from GetNameParts, which subclasses override. Parameter
 * metadata from R is fetched once into parameters. checkParameter, set by LoadSettings, turns on
 * the existence checks for the procedure and for each bound name.
 */
using System;

namespace QueryEngine
{
	// ストアド・プロシージャを実行するためのコマンドです。
	class StoredProcedureCommand : CommandBase
	{
		public StoredProcedureCommand()
		{
			// Validation stays off until LoadSettings reads ValidateStoredProcedureParameters.
			checkParameter = false;
		}

		public override void LoadSettings()
		{
			checkParameter = R.HasOption("ValidateStoredProcedureParameters", false);
		}

		// ストアド・プロシージャの引数配列を返します。
		public ParameterCollection GetParameters()
		{
			// Fetched once per command. A failure is rethrown as a ConnectionException wrapping
			// the cause, and nothing is cached, so the next call tries again.
			if (parameters == null)
			{
				IQueryClause tableID = GetNameParts();
				try
				{
					string catalog = tableID.t();
					string schem = tableID.L();
					string proc = tableID.a();
					parameters = R.GetProcedureParameterSetAlt(catalog, schem, proc);
				}
				catch (System.Exception sqle)
				{
					throw new ConnectionException("StoredProcedureStatement", CryptoException.e(sqle), sqle);
				}
			}
			return parameters;
		}

		protected internal override IResultSet ResolveStatement()
		{

			// パラメータのバインドを処理する
			this.BindParameters();

			IResultSet result;
			// Built-in procedures skip the transaction. Otherwise cnr is used when set, or else a
			// new DbCommandRequest is built from f.
			if (0 == GetProcedureMode())
			{ // 組み込みプロシージャの場合
				result = ExecuteBuiltInProcedure();
			}
			else
			{
				ITransaction database = this.q();
				if (cnr != null)
				{
					result = database.CreateCommandWith(cnr, this.X, cN());
				}
				else
				{
					DbCommandRequest prm = new DbCommandRequest(this.f, cw(), null, null);
					result = database.CreateCommandWith(prm, this.X, cN());
				}

				// ストアド・プロシージャ参照が取得できない場合
				if (result == null)
				{
					throw ErrorFactory.q("ExecuteException", "The \"{0}\" Stored Procedure is not found.", new object[] {
								this.f.H()
							});
				}
			}

			return result;
		}

		/// <summary>
		/// When cns is set, EXECUTE needs the provider capability T. The readonly option rejects
		/// the call unless R.IsOffline() is true.
		/// </summary>
		protected internal override void ValidatePermissions()
		{
			base.ValidatePermissions();

			// 明示的にEXECUTE不許可の場合
			if (cns && !R.HasCapability(ProviderCapabilityFlags.T))
			{
				throw ErrorFactory.q("SpStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"EXECUTE"
						});
			}

			// 明示的にREADONLY設定の場合
			if (R.HasOption("readonly", false) && !R.IsOffline())
			{
				throw ErrorFactory.q("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
		}

		/// <summary>
		/// Settings are reloaded here so the check follows the current option. With validation on,
		/// a lookup that throws, returns null or returns an empty set all end in the does-not-exist
		/// error.
		/// </summary>
		protected internal override void CheckProcedureExists()
		{
			IQueryClause identy = GetNameParts();

			this.LoadSettings();

			// SP一覧の中にSP名が見つかることを確認する。
			ProcedureCollection spMDs;
			if (checkParameter)
			{
				spMDs = null;

				try
				{
					spMDs = R.GetProcedureSetInternal(identy.t(), identy.L(), identy.a(), true);
				}
				catch (System.Exception)
				{
				}

				if (spMDs == null || spMDs.k() == 0)
				{
					throw ErrorFactory.q("ExecuteException", "The procedure '{0}' does not exist.", new object[] {
								identy.a()
							});
				}
			}
		}

		/// <summary>
		/// Built-in procedures report 0.
		/// </summary>
		public override int GetRecordsAffected()
		{
			int rtnInt;
			if (0 == GetProcedureMode())
			{ // 組み込みプロシージャの場合
				rtnInt = 0;
			}
			else
			{
				rtnInt = base.GetRecordsAffected();
			}

			return rtnInt;
		}

		// DB識別子を切り出す
		protected internal virtual IQueryClause GetNameParts()
		{
			// When f.ra() is set, the spec supplies the parts. Otherwise Oyv.x parses f.H() into
			// three parts, and a parse error falls back to one clause built from the whole name.
			IQueryClause identify;
			if (this.f.ra() != null)
			{
				identify = this.f.U().vK();
			}
			else
			{
				string[] array = null;
				try
				{
					array = Oyv.x(new ReferenceParser(this.f.H()));
				}
				catch (System.Exception)
				{
					// 解釈処理に失敗した場合は名前全体を使用します
					array = null;
				}
				if (array != null)
				{
					identify = new IQueryClause(array[0], array[1], array[2]);
				}
				else
				{
					identify = new IQueryClause(this.f.H());
				}
			}

			return identify;
		}

		// パラメータバインドの実装
		protected internal virtual void BindParameters()
		{
			// Runs only when X is set, and a null or empty name throws. Finally the list goes to
			// ConnectionHelper.W with the DefaultParameterType setting.
			ParameterCollection paramMD = null;

			if (this.X != null)
			{
				IReferenceEnumerator<QueryParameter2> iterator = this.X.S();
				try
				{
					while (iterator.MoveNext())
					{
						QueryParameter2 bean = iterator.Current;
						string paramName = bean.e();

						if (paramName != null && paramName.Length > 0)
						{
							if (paramName.StartsWith("@"))
							{
								paramName = TextUtil.M(paramName, 1);
							}

							// 数値か判定
							int position = -1;
							char ch;
							// A leading digit 1-9 marks a position, and metadata is fetched even
							// if the parse then fails. Worked example: "@2" becomes "2", so
							// position 2 renames it to GetColumnName(1). "2x" fails the parse and
							// keeps its name.
							if (paramName.Length > 0 && (ch = paramName[0]) >= '1' && ch <= '9')
							{
								try
								{
									position = int.Parse(paramName);
								}
								catch (System.Exception)
								{
								}

								// MDを取得する
								if (paramMD == null)
								{
									paramMD = GetParameters();
								}

								// ポジションが指定されていた場合は、位置でパラメタを切り替える
								if (position != -1 && position - 1 < paramMD.k())
								{
									paramName = paramMD.GetColumnName(position - 1);
									bean.M(paramName);
								}
							}

							if (checkParameter)
							{
								if (paramMD == null)
								{
									paramMD = GetParameters();
								}

								if (paramMD.IndexOfParameter(paramName) == -1)
								{
									// テーブル名#パラメータ名
									int check = paramName.IndexOf('#');
									// When the full name is not found, TextUtil.t(paramName, 0,
									// check) is tried; with no '#' or no match, the call throws.
									if (check == -1 || paramMD.IndexOfParameter(TextUtil.t(paramName, 0, check)) == -1)
									{
										throw ErrorFactory.q("ExecuteException", "The parameter '{0}' does not exist.", new object[] {
													paramName
												});
									}
								}
							}
						}
						else
						{
							throw ErrorFactory.q("ExecuteException", "Parameter name is empty.", new object[] {
										paramName
									});
						}
					}
				}
				finally
				{
					if (iterator != null)
					{
						((System.IDisposable)iterator).Dispose();
					}
				}

				ConnectionHelper.W(this.f, this.X, ConfigurationLookup.v.o(SettingKey.DefaultParameterType, ColumnSchema.P));
			}
		}

		// 組み込みプロシージャなら0、それ以外は1を返します。
		private int GetProcedureMode()
		{
			// The first call sets 1, then 0 if mK matches the name part to any builtInProcedures
			// entry; later calls return the cached value.
			if (-1 == jdbcStoredProcedure)
			{ // 初期値の場合
				jdbcStoredProcedure = 1;
				IQueryClause identify = this.GetNameParts();

				if (identify != null)
				{
					foreach (string val in builtInProcedures)
					{
						if (StringHelper.mK(val, identify.a()))
						{
							jdbcStoredProcedure = 0;
						}
					}
				}
			}

			return jdbcStoredProcedure;
		}

		// 組み込みプロシージャの場合
		private IResultSet ExecuteBuiltInProcedure()
		{
			// A missing .rsb description means an unknown procedure. Parameters enter the map
			// under lower-cased names with their o() values. The description is then evaluated and
			// applied, and a new ybJ is returned.
			IQueryClause identify = GetNameParts();
			ExtensionColumnReader meta = new ExtensionColumnReader(R, null);
			ExtensionColumnRow idFields = meta.B(identify.a() + ".rsb", ExtensionColumnReader.N);

			if (idFields == null)
			{
				throw ErrorFactory.q("ExecuteException", "The procedure '{0}' does not exist.", new object[] {
							identify.a()
						});
			}

			ConnectionParams paramMap = new ConnectionParams();
			if (this.X != null)
			{
				int size = this.X.H();
				for (int i = 0; i < size; i++)
				{
					QueryParameter2 param = this.X.r(i);
					paramMap.S(param.e().ToLower(), param.o());
				}
			}

			ybl rtnQuery = new ybl();
			IDocumentNode strategy = meta.d(yGq.G(identify.a(), paramMap), rtnQuery);
			meta.U(strategy, idFields);

			IResultSet result = new ybJ();
			return result;
		}

		private static string[] builtInProcedures = new string[]{"sys_installtriallicense", "sys_activatelicense"};

		// クライアントサイドチェックを行うかを決定する
		private bool checkParameter;
		// ストアド・プロシージャの引数配列。
		protected internal ParameterCollection parameters;
		/// <summary>
		/// -1 means not yet decided, 0 means built-in, and 1 means the database.
		/// </summary>
		private int jdbcStoredProcedure = -1;
	}

}
