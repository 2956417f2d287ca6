namespace QueryRewriting
{
	internal partial class GoogleCloudStorageClient
		: GenericStorageBase<SignatureFields, RequestSettings2, ObjectInfo2>
	{
		/// <summary>
		/// Mode 2 is passed to the base, and the OAuth client is set up for Google's auth and token
		/// endpoints with the cloud-platform scope. Progress is forwarded only when the owner
		/// implements KKU.
		/// </summary>
		public GoogleCloudStorageClient(object owner, object settings)
			: base(owner, settings, 2)
		{
			this.D = new ObjectList2();
			this.M = new ObjectList2();
			this.I = new ObjectList2();
			this.fpz = new TextBuilder2();
			this.fqa = null;
			this.fpy = new OAuthAuthenticator(null, settings, this);
			this.fpy.c("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
			this.fpy.t().F(1);
			if (owner is KKU)
			{
				this.fqa = (KKU)owner;
			}
		}

		protected internal override SignatureFields BM()
		{
			return new SignatureFields();
		}

		protected internal override RequestSettings2 Bz()
		{
			return new RequestSettings2();
		}

		protected internal override ObjectInfo2 Mj()
		{
			return new ObjectInfo2();
		}

		protected internal override ObjectList2 Md()
		{
			return this.D;
		}

		protected internal override ObjectList2 Mn()
		{
			return this.M;
		}

		protected internal override ObjectList2 MP()
		{
			return this.I;
		}

		/// <summary>
		/// The token is kept locally as well, so Bh returns it and SendRequest can tell that one is
		/// set.
		/// </summary>
		public override void dny(string token)
		{
			this.fpz.V(token);
			base.dny(token);
		}

		public override string Bh()
		{
			return this.fpz.b();
		}

		public HttpSettings GetOAuthClient()
		{
			return this.fpy.t();
		}

		/// <summary>
		/// The stored token is always cleared, but the OAuth endpoints are re-applied only when
		/// OAuthResetData is set.
		/// </summary>
		public override void Restart()
		{
			base.Restart();
			this.fpz.c();
			if (this.OAuthResetData)
			{
				this.fpy.c("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/cloud-platform");
				this.fpy.t().F(1);
			}
		}

		protected internal override string ApplyOption(ConfigReader option)
		{
			string result;
			// The AccessKey and SecretKey options are read when bare and set when given a value.
			if (option.U("AccessKey"))
			{
				if (option.k())
				{
					result = this.c();
				}
				else
				{
					this.q(option.J());
					result = "";
				}
			}
			else if (option.U("SecretKey"))
			{
				if (option.k())
				{
					result = this.ST();
				}
				else
				{
					this.qu(option.J());
					result = "";
				}
			}
			else if (option.U("CopyPartRange") || option.U("EnableTransferAcceleration") || option.U("ProductToken") || option.U("ResponseCacheControl") || option.U("ResponseContentDisposition") || option.U("ResponseContentEncoding") || option.U("ResponseContentLanguage") || option.U("ResponseContentType") || option.U("ResponseExpires") || option.U("SessionToken") || option.U("UserToken") || option.U("UseServerSideEncryption") || option.U("UseTransferAcceleration"))
			{
				throw new PgpException(202, "Unknown config property name \"" + option.Y() + "\".");
			}
			else if (this.fpy != null && this.fpy.b(option))
			{
				result = this.fpy.X(option);
			}
			else if (option.U("LogLevel"))
			{
				if (option.k())
				{
					result = base.ApplyOption(option);
				}
				else
				{
					this.fpy.X(option);
					result = base.ApplyOption(option);
				}
			}
			else
			{
				result = base.ApplyOption(option);
			}
			return result;
		}

		/// <summary>
		/// Forces a token fetch with J(true) and installs the result, even if a token is already
		/// set.
		/// </summary>
		public void RefreshCredentials()
		{
			this.fpy.J(true);
			base.dny(this.fpy.A());
		}

		protected internal override void SendRequest(string action, int mode, byte[] body, int length, bool flag)
		{
			// A token is fetched only when OAuth applies and no token is stored. J(false) runs
			// only if X() reports true, and then the token from A() is set before every such
			// request.
			if (this.fpy.b() && this.fpz.S() == 0)
			{
				if (this.fpy.X())
				{
					this.fpy.J(false);
				}
				base.dny(this.fpy.A());
			}
			base.SendRequest(action, mode, body, length, flag);
		}

		public override void OnFragmentProgress(int index, int count, bool[] cancel)
		{
			if (this.fqa != null)
			{
				this.fqa.yr(index, count, cancel);
			}
		}
	}
}
