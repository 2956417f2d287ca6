/*
 * Base for the classes that turn a statement into a result. The constructor fixes the connection,
 * client, statement, parameters, settings, table, database name and converter. The ES overrides
 * then fill the mutable SchemaReader, Request, QueryWriter and RowReader fields and return the
 * result.
 */
using System;

namespace dgp200P
{
	internal abstract class uNM
	{
		protected internal readonly IE Connection;

		protected internal readonly uha Client;

		protected internal readonly lNM Statement;
		protected internal readonly lXQ Parameters;

		protected internal readonly uNQ Settings;

		protected internal readonly string DatabaseName;
		protected internal readonly lId Table;

		protected internal uuG SchemaReader;

		protected internal urv Request;
		protected internal uua QueryWriter;
		protected internal urM RowReader;

		protected internal readonly ldv Converter;

		protected internal uNM(IE connection, uha client, lNM statement, lXQ parameters)
		{
			Connection = connection;
			Client = client;
			Statement = statement;
			Parameters = parameters;
			this.Settings = Client.G();
			// A null statement leaves Table null, and the database name then comes from
			// Settings.database.
			Table = (Statement != null) ? Statement.UV() : null;

			if (Table != null)
			{
				DatabaseName = uru.k(Table, this.Settings);
			}
			else
			{
				DatabaseName = this.Settings.database;
			}

			if (Connection is Ql)
			{
				Converter = new ldv(((Ql) Connection).hQ());
			}
			else
			{
				Converter = new ldv(Kc.T);
			}
		}

		protected internal abstract Io ES();
	}
}
