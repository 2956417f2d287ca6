/*
 * An abstract class that passes its name and owner to its base constructor and whose aC override
 * yields no object.
 */
using System;

using System.Security.Cryptography;

using evdefen.drivers.oraclesalescloud.classes;
using evdefen.drivers.oraclesalescloud.models;

using evdefen.odbc.resultset;
using evdefen.odbc.sql.lexer;
using evdefen.odbc.sql.parser;
using evdefen.odbc.exception;

namespace eo160m {
	abstract class CTU : CGX, CGK, CGQ {
		public CTU(String name, CGK owner) : base(name, owner) { }

		/// <summary>
		/// Every call returns null, never a CAI instance.
		/// </summary>
		protected override CAI aC() {
			CAI result = null;
			return result;
		}
	}
}
