/*
 * Holds the connection state for an operation: provider, connection string, user, password and an
 * integer state, plus the live IDbConnection once it is opened. ProviderConnection.Open builds the
 * final connection string from those fields, creates and opens the connection, and sets state to
 * 1. Close releases the connection and sets state to 0, so the setters must run before Open to
 * take effect. DriverTypes names the three drivertype choices that the Sqlite operations declare.
 */
using System.Data;
using System.Data.Common;
using MelmeTro;

namespace deo150k
{
	/// <summary>
	/// A subclass of gRD that contains common logic to native platform providers.
	/// </summary>
	internal abstract class NativeConnectionBase : gRD
	{
		/// <summary>
		/// Is 0 after construction and after Close, and 1 after a successful
		/// ProviderConnection.Open; no other value is assigned here.
		/// </summary>
		private int state;
		private string provider;
		private string connectionString;
		private string user;
		private string password;

		public abstract gRs CreateOperation();

		protected IDbConnection connection = null;

		public NativeConnectionBase()
		{
			state = 0;
		}

		/// <summary>
		/// The database driver, provider, or client name.
		/// </summary>
		public string GetProvider()
		{
			string _retVal_ = provider;
			return _retVal_;
		}

		/// <summary>
		/// The database driver, provider, or client name.
		/// </summary>
		public void SetProvider(string value)
		{
			provider = value;
		}

		public string GetConnectionString()
		{
			string _retVal_ = connectionString;
			return _retVal_;
		}

		public void SetConnectionString(string value)
		{
			connectionString = value;
		}

		public string GetUser()
		{
			string _retVal_ = user;
			return _retVal_;
		}

		public void SetUser(string value)
		{
			user = value;
		}

		public string GetPassword()
		{
			string _retVal_ = password;
			return _retVal_;
		}

		public void SetPassword(string value)
		{
			password = value;
		}

		public int GetState()
		{
			int _retVal_ = state;
			return _retVal_;
		}

		public void SetState(int value)
		{
			state = value;
		}

		/// <summary>
		/// Is null until Open has assigned connection, and null again after Close.
		/// </summary>
		public string GetDatabaseName()
		{
			string _retVal_;
			if (connection != null)
			{
				_retVal_ = connection.Database;
			}
			else {
				_retVal_ = null;
			}

			return _retVal_;
		}


		/// <summary>
		/// Does nothing in the base class; a subclass must override it to create and assign
		/// connection.
		/// </summary>
		public virtual void Open()
		{
		}

		/// <summary>
		/// With no open connection, this only resets state to 0.
		/// </summary>
		public void Close()
		{
			if (connection != null)
			{
				connection.Close();
				connection = null;
			}

			SetState(0);
		}

		public System.Data.IDbConnection GetConnection()
		{
			System.Data.IDbConnection _retVal_ = connection;
			return _retVal_;
		}
	}

	/// <summary>
	/// The driver types that can be chosen for .NET operations.
	/// </summary>
	internal sealed class DriverTypes
	{ 
		public static string Native = "Native";
		public static string Managed = "Managed";
		public static string Either = "Either";
	}


	/// <summary>
	/// A subclass of NativeConnectionBase that opens a provider-based ADO.NET connection.
	/// </summary>
	internal class ProviderConnection : NativeConnectionBase
	{
		public override gRs CreateOperation()
		{
			gRs _retVal_ = new gRM(this);
			return _retVal_;
		}

		/// <summary>
		/// Puts Provider="..." in front when a provider is set, and appends credentials only when
		/// user is non-empty. For example, provider P, conn Data Source=x, user u and password p
		/// give Provider="P";Data Source=x;User ID=u;Password=p;.
		/// </summary>
		protected string BuildConnectionString()
		{
			string conn = GetConnectionString();
			string user = GetUser();
			string pass = GetPassword();
			string provider = GetProvider();
			string result2 = conn;
			if (!string.IsNullOrEmpty(provider)) {
				result2 = "Provider=\"" + provider + "\";" + conn;
			}
			if (!string.IsNullOrEmpty(user)) {
				result2 = string.Format("{0};User ID={1};Password={2};", result2, user, pass);
			}

			return result2;
		}

		/// <summary>
		/// State becomes 1 only if connection.Open returns without throwing; if it throws,
		/// connection stays assigned and state keeps its earlier value.
		/// </summary>
		public override void Open()
		{
			connection = new gMP();
			connection.ConnectionString = this.BuildConnectionString();
			connection.Open();
			SetState(1);
		}
	}

}
