/*
 * Lists mail tables. Execute emits a single table from a TableName property, or one table per
 * entry of a Tables list. When neither property has entries, it sets Action to SysTables and runs
 * the command from CreateSysTablesProcedure through fN, passing this object, whose ProcessRow
 * turns a result row into a table entry.
 */
using System;
namespace Ado.Email {
	internal class ListTables : EmailQueryBase, IMailCommand , IMailResultHandler {
		protected internal string Schema;
		protected internal string Catalog;
		public string Describe() {
			string description = "";
			return description;
		}
		public void Execute(ScriptRunner context) {
			// When TypeMapper.Qi(context) is false, Execute returns before Initialize and emits
			// nothing.
			if (!TypeMapper.Qi(context)) return;
			base.Initialize(context);
			this.Schema =  connection.cY();	
			this.Catalog =  connection.fZ();
			if (properties.RY("TableName") > 0) {//passed in as a parameter
				dbCommand.Vl("TableName", properties.aZ("TableName"));
				dbCommand.QG();
			} else {
				if (properties.RY("Tables") > 0) {
					for (int i = 0; i < properties.RY("Tables"); i++) {
						dbCommand.Vl("TableName", properties.Vj("Tables", i));
						dbCommand.QG();	
					}
				}
				else {
					properties.VZ("Action", "SysTables");	
					dbCommand.fN(CreateSysTablesProcedure() , properties, this);
				} 
			}	
		}
		public void ProcessRow(RowItem row) {
			string fullName = this.GetMailboxName(row);	
			if (fullName == null || TextUtil.C(fullName, "[Gmail]"))
			{
				return;
			}
			// Both DQ calls receive a bracket character and an empty string to derive the short
			// table name; the unaltered name is kept under other:FullTableName.
			string name = StringUtil2.DQ(fullName, "[", "");
			name = StringUtil2.DQ(name, "]", "");
			dbCommand.Vl("TableName", name);
			dbCommand.Vl("other:FullTableName", fullName);
			dbCommand.Vl("TableType", "TABLE");
			dbCommand.Vl("BaseSchemaName", this.Schema);
			dbCommand.Vl("BaseCatalogName", this.Catalog); 
			dbCommand.QG();
		}
		protected internal virtual string GetMailboxName(RowItem row) {
			string mailbox = row.aZ("Mailbox");
			return mailbox;
		}
		protected internal virtual IMailCommand CreateSysTablesProcedure() {
			IMailCommand command = new MailboxCommand();
			return command;
		}
	}
}
