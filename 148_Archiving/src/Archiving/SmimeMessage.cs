namespace Archiving
{
	/// <summary>
	/// S/MIME message whose sign, encrypt and compress operations run through the engine either in
	/// memory or through temp files.
	/// </summary>
	internal sealed class SmimeMessage : MessageBase
	{
		//
		//  Private class members.
		//
		internal CmsEncoder Engine;
		private string resultText = "";
		private bool useTempFile = false;

		//
		//  Constructor.
		//
		public SmimeMessage(object owner, object context): base(owner, context)
		{
			//
			//  Create the engine instance.
			Engine = new CmsEncoder(owner, context);
		}

		//
		//  Gets a value indicating whether a temp file is used.
		protected internal override bool UsesTempFile()
		{
			bool rc = this.useTempFile;
			return rc;
		}

		//
		//      Sets the certificate.
		public void SetCertificate(KeyMaterial a)
		{
			Engine.j(a);
		}

		//
		//      Gets the certificate.
		public KeyMaterial GetCertificate()
		{
			KeyMaterial rc = Engine.dTN();
			return rc;
		}

		public void SetContent(byte[] a)
		{
			Engine.r(a);
		}

		public void SetDetached(bool a)
		{
			Engine.O(a);
		}

		public bool IsValid()
		{
			bool rc = Engine.dTa();
			return rc;
		}

		public void SetPassword(string a)
		{
			Engine.K(a);
		}

		public string GetContent()
		{
			string rc = Engine.dTJ();
			return rc;
		}

		public void SetName(string a)
		{
			Engine.Ps(a);
		}

		public string GetName()
		{
			string rc = Engine.dlR();
			return rc;
		}

		public void SetCompressed(bool a)
		{
			Engine.G(a);
		}

		public bool IsCompressed()
		{
			bool rc = Engine.dTx();
			return rc;
		}

		//
		//      Gets the output, prefixed when a result text is present.
		public override string GetOutput()
		{
			// When the engine returned result text, the output is that text behind the qh()
			// prefix; otherwise the base output.
			string rc = this.resultText.Length > 0
                ? this.qh() + this.resultText
                : base.GetOutput();

			return rc;
		}

		public void SignMessage()
		{
			dWi();

			//
			//  With UseTempFile the data is processed through temp files.
			if(this.useTempFile == true)
			{
				FileHelper st_aggregated_temp_file = null;

				NativeStream sin = null;
				NativeStream sout = null;

				// Temp-file path: the engine reads a copy from one temp file and writes into a new
				// one, which then becomes the current file.
				try
				{
					//
					//  Create a new temp file.
					st_aggregated_temp_file = FileHelper.H("ipw", "tmp");

					try
					{
						// CreateTempCopy also replaces fwb, so it has to run before fwb is swapped
						// again in the finally block.
						sin = new ContentReader(CreateTempCopy());
						sout = new EdiWriter(st_aggregated_temp_file);
					}
					catch (System.IO.IOException ex)
					{
						//
						//  Notify the caller.
						throw (new EdiException(306, "Error creating temporary file (" + EdiException.f(ex, true) + ")."));
					}

					//
					//  Store the stream references.
					Engine.e(sin);
					Engine.s(sout);

					Engine.PP(base.GetOutput());
					Engine.dTh();
				}
				finally
				{
					// Both streams are closed before the old file is deleted and replaced; close
					// errors are swallowed so the swap still runs.
					try
                    {
						//
						//  Free the streams.
						if (sin != null)
                        {
							sin.Close();
                        }
						
						if (sout != null)
                        {
							sout.Close();
                        }
					}
					catch (System.IO.IOException)
					{
						//
						//  Discard errors in cleanup.
					}

					//
					//  Replace the previous temp file.
					if (fwb.G())
					{
						fwb.e();
					}
					// The new file is kept even when the operation failed inside the try.
					fwb = st_aggregated_temp_file;
					((BaseConnection)this).n(fwb.NM());
				}
			}
			else
			{
				Engine.PF(qO());
				Engine.PP(base.GetOutput());
				Engine.dTh();

				TZ(Engine.dSC());
			}

			// Read after either path, so GetOutput reflects the last operation.
			resultText = Engine.dlB();
		}

		public void EncryptMessage()
		{
			dWi();

			//
			//  With UseTempFile the data is processed through temp files.
			if(this.useTempFile == true)
			{
				// Same temp-file flow as SignMessage, running the encrypt step instead.
				FileHelper st_aggregated_temp_file = null;

				NativeStream sin = null;
				NativeStream sout = null;

				try
				{
					//
					//  Create a new temp file.
					st_aggregated_temp_file = FileHelper.H("ipw", "tmp");

					try
					{
						sin = new ContentReader(CreateTempCopy());
						sout = new EdiWriter(st_aggregated_temp_file);
					}
					catch (System.IO.IOException ex)
					{
						//
						//  Notify the caller.
						throw (new EdiException(306, "Error creating temporary file (" + EdiException.f(ex, true) + ")."));
					}

					//
					//  Store the stream references.
					Engine.e(sin);
					Engine.s(sout);

					Engine.PP(base.GetOutput());
					Engine.dTk();
				}
				finally
				{
					try
                    {
						//
						//  Free the streams.
						if (sin != null)
                        {
							sin.Close();
                        }
						
						if (sout != null)
                        {
							sout.Close();
                        }
					}
					catch (System.IO.IOException)
					{
						//
						//  Discard errors in cleanup.
					}

					//
					//  Replace the previous temp file.
					if (fwb.G())
					{
						fwb.e();
					}
					fwb = st_aggregated_temp_file;
					((BaseConnection)this).n(fwb.NM());
				}
			}
			else
			{
				Engine.PF(qO());
				Engine.PP(base.GetOutput());
				Engine.dTk();

				TZ(Engine.dSC());
			}

			resultText = Engine.dlB();
		}

		public void CompressMessage()
		{
			dWi();

			//
			//  With UseTempFile the data is processed through temp files.
			if(this.useTempFile == true)
			{
				// Same temp-file flow as SignMessage, running the compress step instead.
				FileHelper st_aggregated_temp_file = null;

				NativeStream sin = null;
				NativeStream sout = null;

				try
				{
					//
					//  Create a new temp file.
					st_aggregated_temp_file = FileHelper.H("ipw", "tmp");

					try
					{
						sin = new ContentReader(CreateTempCopy());
						sout = new EdiWriter(st_aggregated_temp_file);
					}
					catch (System.IO.IOException ex)
					{
						//
						//  Notify the caller.
						throw (new EdiException(306, "Error creating temporary file (" + EdiException.f(ex, true) + ")."));
					}

					//
					//  Store the stream references.
					Engine.e(sin);
					Engine.s(sout);

					Engine.PP(base.GetOutput());
					Engine.dTR();
				}
				finally
				{
					try
                    {
						//
						//  Free the streams.
						if (sin != null)
                        {
							sin.Close();
                        }
						
						if (sout != null)
                        {
							sout.Close();
                        }
					}
					catch (System.IO.IOException)
					{
						//
						//  Discard errors in cleanup.
					}

					//
					//  Replace the previous temp file.
					if (fwb.G())
					{
						fwb.e();
					}
					fwb = st_aggregated_temp_file;
					((BaseConnection)this).n(fwb.NM());
				}
			}
			else
			{
				Engine.PF(qO());
				Engine.PP(base.GetOutput());
				Engine.dTR();

				TZ(Engine.dSC());
			}

			resultText = Engine.dlB();
		}

		/// <summary>
		/// Builds one file holding the in-memory contents followed by the current file, then makes
		/// it the current file.
		/// </summary>
		private FileHelper CreateTempCopy()
		{
			FileHelper st_aggregated_temp_file = null;

			//
			//  Read back the full contents.
			byte[] b = qO();

			// The in-memory part is cleared after it is captured, so it is not counted twice.
			TZ(AuthenticatorBase.d);

			NativeStream sin = null;
			NativeStream sout = null;

			try
			{
				try
				{
					//
					//  Create a new temp file.
					st_aggregated_temp_file = FileHelper.H("ipw", "tmp");

					try
					{
						sin = new ContentReader(fwb);
						sout = new EdiWriter(st_aggregated_temp_file);
					}
					catch (System.IO.IOException ex)
					{
						//
						//  Notify the caller.
						throw (new EdiException(306, "Error creating temporary file (" + EdiException.f(ex, true) + ")."));
					}

					// The in-memory bytes are written first; the old file's bytes follow them.
					sout.dgJ(b);

					//
					//  Copy the current file behind the contents.
					byte[] acBuffer = new byte[65536];
					int iBytesRead = 0;

					while ((iBytesRead = sin.Read(acBuffer)) > 0)
					{
						sout.kE(acBuffer, 0, iBytesRead);
					}
				}
				catch (System.IO.IOException ex)
				{
					//
					//  Notify the caller.
					throw (new EdiException(304, "Error writing to temporary file (" + EdiException.f(ex, true) + ")."));
				}
			}
			finally
			{
				try
                {
					//
					//  Free the streams.
					if (sin != null)
                    {
						sin.Close();
                    }
					
					if (sout != null)
                    {
						sout.Close();
                    }
				}
				catch (System.IO.IOException)
				{
					//
					//  Discard errors in cleanup.
				}

				//
				//  Replace the previous temp file.
				if (fwb.G())
				{
					fwb.e();
				}
				fwb = st_aggregated_temp_file;
			}
			FileHelper tempvar = fwb;
			return tempvar;
		}

		//
		//  Read Properties
		//
		protected internal override string ResolveOption(ConfigItem a)
		{
			string temp1;
			// Setting either crypto API option goes to the engine, but the base class records it
			// too; reads of them go only to the engine.
			if(!a.dlz() && (a.dCh("UseCryptoAPI") || a.dCh("UseInternalSecurityAPI")))
			{
				//
				//  Pass the setting to the engine.
				Engine.P(a);

				temp1 = base.ResolveOption(a);
			}
			else
			{
				if(a.dCh("UseCryptoAPI") || a.dCh("UseInternalSecurityAPI") || a.dCh("UsePSS") || a.dCh("UseOAEP") || a.dCh("RequirePSS") || a.dCh("RequireOAEP") || a.dCh("SMIMECapabilities") || a.dCh("OAEPRSAHashAlgorithm") || a.dCh("OAEPMGF1HashAlgorithm") || a.dCh("OAEPParams"))
				{
					temp1 = Engine.P(a);
				}
				else
				{
					// UseTempFile is kept locally: setting stores the flag and returns "", reading
					// returns it as text.
					if(a.dCh("UseTempFile") == true)
					{
						if(a.dlz() == false)
						{
							//
							//  Set useTempFile.
							this.useTempFile = a.dSi();

							temp1 = "";
						}
						else
						{
							temp1 = string.Concat(this.useTempFile);
						}
					}
					else
					{
						temp1 = base.ResolveOption(a);
					}
				}
			}
			return temp1;
		}
	}
}
