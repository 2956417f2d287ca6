using System;
using System.Collections.Generic;

namespace frp230P
{
	//-------------------------------------------------------------------------
	internal class TSB : TSN
	{
		private string s3Bucket;
		private string s3BucketFolder;
		/// <summary>
		/// Set only when an InsertMode value matches one of the registered modes; while it is null,
		/// LD uses the base behaviour and the constructor skips its S3 checks.
		/// </summary>
		private TSu copyInsertHandler;
		/// <summary>
		/// Stored inverted: G returns true unless this flag was set, so parallel stage upload is on
		/// by default.
		/// </summary>
		private bool blockParallelStageUpload;
		private bool useUidForStaging;
		private TSB.ak copyParameters;

		//---------------------------------------------------------------------
		public TSB( HR connectionProperties, int behaviour, TSW obj ) : base(connectionProperties, behaviour, obj)
		{
			// Rf is the only method that assigns these fields, so here they hold whatever Rf calls
			// made during the base constructor set. The bucket and both AWS keys are demanded only
			// when an insert handler was chosen.
			if (copyInsertHandler != null)
			{
				if (NW.CL(s3Bucket))
					throw new Exception("Unknown AWS S3 bucket name to use for bulk staging.");
				if (NW.CL(connectionProperties.HR("AWSAccessKey")))
					throw new Exception("Unknown access key to connect to AWS S3.");
				if (NW.CL(connectionProperties.HR("AWSSecretKey")))
					throw new Exception("Unknown secret key to connect to AWS S3.");
			}

			// Rf may already have created the parameter object while handling
			// COPYConversionParameters, so a new one is made only when none exists.
			if (copyParameters == null)
				copyParameters = new ak();
		}

		//---------------------------------------------------------------------
		private static string StripS3Prefix( string s )
		{
			return NW.CL(s)
				|| s.Length <= "s3://".Length
				|| !NW.ub(TTa.N(s, 0, "s3://".Length), "s3://")
				? s
				: TTa.F(s, "s3://".Length);
		}

		//---------------------------------------------------------------------
		protected internal override void Rf( string name, string v )
		{
			// The base class sees every setting first; the names below are matched afterwards, and
			// at most one branch runs per call.
			base.Rf(name, v);

			if (TTa.T(name, "S3Bucket"))
			{
				s3Bucket = StripS3Prefix(v);	// Remove "s3://" prefix if present.
				// The stripped bucket name is written back through ID().Dv only when stripping
				// changed it.
				if (!NW.ub(s3Bucket, v))
					ID().Dv("S3Bucket", s3Bucket);
			}
			else if (TTa.T(name, "S3BucketFolder"))
			{
				s3BucketFolder = v;
			}
			else if (TTa.T(name, "InsertMode"))
			{
				// The mode list and the handler both come from the TgS registry; a missing list,
				// or a value matching none of the modes, leaves copyInsertHandler as it was.
				string[] copyInsertModes = (string[])TgS.s.l(TgS.aX.apx);

				if (copyInsertModes != null)
					foreach (string copyInsertMode in copyInsertModes)
						if (NW.ub(v, copyInsertMode))
						{
							TSu ch = (TSu)TgS.s.l(TgS.aX.apv);

							if (ch != null)
								copyInsertHandler = ch.Cs();

							break;
						}
			}
			else if (TTa.T(name, "UseUIDForStaging"))
			{
				useUidForStaging = NW.uH(v, false);
			}
			else if (TTa.T(name, "BlockParallelStageUpload"))
			{
				blockParallelStageUpload = NW.uH(v, false);
			}
			else if (TTa.T(name, "COPYConversionParameters"))
			{
				// Repeated COPYConversionParameters settings are all parsed by V into the same
				// object.
				if (copyParameters == null)
					copyParameters = new ak();
				copyParameters.V(v);
			}
		}

		//---------------------------------------------------------------------
		public override THv LD( Tpy part )
		{
			THv task;

			if (copyInsertHandler != null)
			{
				// The handler receives this connection through AE before AZ builds the task for
				// the part.
				copyInsertHandler.AE(this);
				task = copyInsertHandler.AZ(part);
			}
			else
				task = base.LD(part);

			return task;
		}

		//---------------------------------------------------------------------
		public bool G()
		{
			bool b = (!blockParallelStageUpload);
			return b;
		}

		public bool l()
		{
			bool b = useUidForStaging;
			return b;
		}

		public TSu F()
		{
			TSu b = copyInsertHandler;
			return b;
		}

		public string T()
		{
			string b = s3Bucket;
			return b;
		}

		public string S()
		{
			string b = s3BucketFolder;
			return b;
		}

		public TSB.ak w()
		{
			TSB.ak b = copyParameters;
			return b;
		}

		//---------------------------------------------------------------------
		public sealed class ak : Idc<string, string>
		{
			/// <summary>
			/// Key names are lowercase with no spaces, matching what NormalizeParameter produces.
			/// Flags stand alone, while nullas and delimiter carry a quoted value after the name.
			/// </summary>
			static string nullAs = "nullas";
			static string delimiter = "delimiter";
			static string blanksAsNull = "blanksasnull";
			static string emptyAsNull = "emptyasnull";
			static string explicitIds = "explicit_ids";
			static string trimBlanks = "trimblanks";
			static string truncateColumns = "truncatecolumns";

			static System.Collections.Generic.HashSet<string> flagParameters = new System.Collections.Generic.HashSet<string>()
			{
				blanksAsNull, emptyAsNull, explicitIds, trimBlanks, truncateColumns,
			};

			static System.Collections.Generic.HashSet<string> valueParameters = new System.Collections.Generic.HashSet<string>()
			{
				nullAs, delimiter,
			};

			//---------------------------------------------------------------------
			static string NormalizeParameter( string k )
			{
				if (k != null)
				{
					// Spaces are removed and case is lowered before matching, so "Trim Blanks"
					// becomes "trimblanks", and "NULL AS 'x'" becomes "nullas'x'", which the
					// prefix test accepts.
					k = k.Replace(" ", "").ToLower();

					if (flagParameters.Contains(k))
						return k;
					if (k.StartsWith(nullAs) || k.StartsWith(delimiter))
						return k;
				}

				// Any other token, including a null one, is rejected; the message names the
				// normalized text when there is one.
				throw new Exception(k == null
					? "Incorrect COPY parameter(s) specified."
					: "Incorrect COPY parameter's value specified for " + k);
			}

			//---------------------------------------------------------------------
			static string UnquoteValue( string k, string v )
			{
				// The value must both start and end with a single quote; otherwise the error names
				// the parameter in upper case.
				if (v.StartsWith("'") && v.EndsWith("'"))
				{
					string s = TTa.F(v, 1);
					s = TTa.N(s, 0, s.Length - 1);
					if (!NW.CL(s))
						return s;
				}

				throw new Exception("Incorrect COPY parameter's value specified for " + k.ToUpper());
			}

			//---------------------------------------------------------------------
			public void V( string s )
			{
				// Tokens are split on commas by NW.I; a null result leaves the object unchanged.
				string[] tokenParameters = NW.I(s, true, new char[] { ',' }, true, true, true);
				if (tokenParameters == null)
					return;
				foreach (string tokenParameter in tokenParameters)
				{
					string k = NormalizeParameter(tokenParameter);
					// nullas and delimiter go to Kq under their bare key with the value from
					// UnquoteValue; flag tokens go to Kq with the normalized key and the original
					// token text.
					if (k.StartsWith(nullAs))
						Kq(nullAs, UnquoteValue(nullAs, RawValue(tokenParameter, k, nullAs)));
					else if (k.StartsWith(delimiter))
						Kq(delimiter, UnquoteValue(delimiter, RawValue(tokenParameter, k, delimiter)));
					else
						Kq(k, tokenParameter);
				}
			}

			//---------------------------------------------------------------------
			private static string RawValue( string token, string k, string key )
			{
				// The quoted value is taken from the original token so its case and spaces stay.
				int i = token.IndexOf('\'');
				// Without a quote in the token, the value is cut from the normalized k past the
				// key name instead.
				return i < 0 ? TTa.F(k, key.Length) : token.Substring(i).Trim();
			}

			//---------------------------------------------------------------------
			public string S()
			{
				string s = "''";
				return s;
			}

			public string p()
			{
				string s = "auto";
				return s;
			}

			public string V()
			{
				// Falls back to a comma when no delimiter was parsed.
				string s = ContainsKey(delimiter) ? l(delimiter) : ",";
				return s;
			}

			public string J(string date)
			{
				// A parsed nullas value wins; otherwise the value is derived from the date
				// argument with its hyphens removed.
				string s = ContainsKey(nullAs) ? l(nullAs) : TTa.N(date, 0, 11).Replace("-", "");
				return s;
			}

			//---------------------------------------------------------------------
			public TTK e()
			{
				// nullas and delimiter are left out because they are read through J and the
				// parameterless V instead.
				TTK returnBuf = new TTK();
				foreach (string k in base.e())
					if (flagParameters.Contains(k))
						returnBuf.tA(k).tA(" ");	// We are checking 'Contains'
													// because unexpected parameters
													// would have caused an exception
													// during validation.
				return returnBuf;
			}
		}
	}
}
