/*
 * Base class for the Azure table operations. Initialize builds the storage client from the
 * context's account and access key and keeps the context for later writes. ToTypeCode and
 * ToTypeName convert between the Edm type names and the codes 0 to 7. It implements ITableHost
 * with empty virtual callbacks, so a subclass overrides only the ones it uses. Initialize must run
 * before any code touches client.
 */
using System;
using System.Web;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class AzureTableOperationBase : ITableHost
	{
		protected internal AzureStorageClient client;
		protected internal OperationContext context;

		public void Initialize(OperationContext ctx)
		{
			// The context is stored first, so that callbacks in subclasses can write rows to it.
			this.context = ctx;
			String accessKey = ctx.PB("accesskey");
			String account = ctx.PB("account");

			if (StringHelper.qT(accessKey) || StringHelper.qT(account)) {
				throw AzureOpsErrors.CreateError("Azure Table", "AccessKey and Account must be specified.");
			}

			// The client gets this object as its ITableHost and is then given four fixed option
			// strings.
			client = new AzureStorageClient((ITableHost)this);
			client.E(accessKey);
			client.x(account);

			client.s("TransferredRequest=On");
			client.s("XMLEscapeProperties=True");

			client.s("DataServiceVersion=2.0;NetFx");
			client.s("MaxDataServiceVersion=2.0;NetFx");
		}

		/// <summary>
		/// Binary, Boolean, DateTime, Double, Guid, Int32, Int64 and String map to 0 to 7 in that
		/// order; for example, "Edm.Int32" gives 5. Matching is exact and case-sensitive, so
		/// "edm.int32" throws the invalid string data type error, and a null name throws from
		/// Equals.
		/// </summary>
		protected internal int ToTypeCode(string typeName)
		{
			int code;
			if (typeName.Equals("Edm.Binary")) {
				code = 0;
			}
			else if (typeName.Equals("Edm.Boolean")) {
				code = 1;
			}
			else if (typeName.Equals("Edm.DateTime")) {
				code = 2;
			}
			else if (typeName.Equals("Edm.Double")) {
				code = 3;
			}
			else if (typeName.Equals("Edm.Guid")) {
				code = 4;
			}
			else if (typeName.Equals("Edm.Int32")) {
				code = 5;
			}
			else if (typeName.Equals("Edm.Int64")) {
				code = 6;
			}
			else if (typeName.Equals("Edm.String")) {
				code = 7;
			}
			else {
					throw AzureOpsErrors.CreateError("Azure Table", "String data type {0} is invalid.", typeName);
			}

			return code;
		}

		/// <summary>
		/// This is the inverse of ToTypeCode, and the two tables must stay in step, because Query
		/// reads types through this method while Insert and Update write them through ToTypeCode.
		/// </summary>
		protected internal String ToTypeName(int typeCode)
		{
			String typeName;
			switch (typeCode) {
				case 0:
					typeName = "Edm.Binary";
					break;
				case 1:
					typeName = "Edm.Boolean";
					break;
				case 2:
					typeName = "Edm.DateTime";
					break;
				case 3:
					typeName = "Edm.Double";
					break;
				case 4:
					typeName = "Edm.Guid";
					break;
				case 5:
					typeName = "Edm.Int32";
					break;
				case 6:
					typeName = "Edm.Int64";
					break;
				case 7:
					typeName = "Edm.String";
					break;
				default:
					throw AzureOpsErrors.CreateError("Azure Table", "Int data type {0} is invalid.", typeCode);
			}

			return typeName;
		}

		#region AzureEventHandler Members

		/// <summary>
		/// Every callback here is empty, so a subclass overrides only the events it handles.
		/// </summary>
		public virtual void OnTypedValue(int index, String value)
		{
		}

		public virtual void OnIndexedValue(int index, String value)
		{
		}

		public virtual void OnRowStart(int row)
		{
		}

		public virtual void OnEntity(String first, String second, String third, String fourth)
		{
		}

		public virtual void OnIndexedText(int index, String text)
		{
		}

		public virtual void OnNamedText(String name, String text)
		{
		}

		public virtual void OnBinary(byte[] data, String first, String second, String third, Boolean[] flags)
		{
		}

		public virtual void OnTableName(String tableName)
		{
		}

		public virtual void OnRowCount(int count)
		{
		}

		public virtual void OnProperty(String name, int type, String value)
		{
		}

		public virtual void OnEntityRow(String tableName, String uri, String lastModified)
		{
		}

		public virtual void OnRawData(int index, long offset, int length, byte[] data)
		{
		}

		#endregion
	}
}
