using System;

using cjo240E.iq34771959e76813;

namespace cjo240E {
	/// <summary>
	/// Summary description for RemoveAssociation
	/// </summary>
	internal class UJc : UbQ, wE, QtS {
		/// <summary>
		/// Return the name of the command that we are handling.
		/// </summary>
		/// <returns>The engine command name.</returns>
		public string gF() {
			string name = "";
			name = "RemoveAssociation";
			return name;
		}
		/// <summary>
		/// Execute the command.
		/// </summary>
		/// <param name="command">The UAT that contains the command.</param>
		public void JE(Utb command) {
			y(command);
			j(command);
		}
		/// <summary>
		/// Execute the command. This one will send the command body to the server.
		/// </summary>
		/// <param name="command">The UAT containing the command.</param>
		public void j(Utb command) {
			bool canUpdate = drh.Ri(wc.M);
			bool canRemove = drh.Ri(wc.r);
			if (!canUpdate || !canRemove) {
				throw wm.w("RemoveAssociation", "The provider does not allow the \"{0}\" operation.", "RemoveAssociation");
			}
			string fromTable = S.uX("fromtable");
			dUo[] columns = Ak.x((Hd) drh, fromTable);
			string fromKeyType = "";
			string toKeyType = "";
			string refTable = "";
			string navProperty = command.uX("tonavigationproperty");
			bool isCollection = false;
			for (int index = 0; index < columns.Length; index++) {
				if (columns[index].Rb()) {
					fromKeyType = columns[index].hY("other:internaldatatype");
				} else if (Ic.vt(columns[index].hY("other:isnavigation"), false) && Ic.vs(columns[index].hY("other:internalcolumnname"), navProperty)) {
					refTable = columns[index].hY("other:navgationreftable");
					isCollection = Ic.vt(columns[index].hY("other:naviscollection"), false);
				}
			}
			if (Ic.RX(refTable)) {
				throw new lb("500", "Unable to remove an association on [" + navProperty + "]. Could not identify a matching EntitySet to reference the existing entity from.");
			}
			if (Ic.RX(drd)) {
				drd = drc.ng("url");
			}
			string refTableUrl = UbQ.q(drd, refTable, command, this.p);
			string fromTableUrl = UbQ.q(drd, fromTable, command, this.p);
			if (!Ic.RX(refTable)) {
				columns = Ak.x((Hd) drh, refTable);
				for (int index = 0; index < columns.Length; index++) {
					if (columns[index].Rb()) {
						toKeyType = columns[index].hY("other:internaldatatype");
						break;
					}
				}
			}
			bool convertToGmt = drh.Km("convertdatetimetogmt", false) ? drh.Km("convertdatetimetogmt", false) : drh.Km("ConvertToGMT", false);
			double odataVersion = this.s();
			drc.LZ("odataversion", string.Concat((object) this.s()).Replace(',', '.'));
			k(drc, Ak.q(command, fromTable, false));
			if (!Ic.RX(command.uX("UrlId"))) {
				drc.LZ("sourceid", command.uX("UrlId"));
			} else {
				drc.LZ("sourceid", fromTableUrl + "(" + this.m(fromKeyType, command.uX("fromid"), odataVersion, "", convertToGmt, k(), this.r(), this.w(), "", true) + ")/");
			}
			drc.LZ("destinationentityset", navProperty);
			if (!Ic.RX(command.uX("ToUrlId"))) {
				drc.LZ("destinationid", command.uX("ToUrlId"));
			} else {
				if (isCollection && odataVersion < 4d) {
					drc.LZ("destinationid", navProperty + "(" + this.m(toKeyType, command.uX("toid"), odataVersion, "", convertToGmt, k(), this.r(), this.w(), "", true) + ")");
				} else if (isCollection && odataVersion >= 4d) {
					drc.LZ("destinationid", refTableUrl + "(" + this.m(toKeyType, command.uX("toid"), odataVersion, "", convertToGmt, k(), this.r(), this.w(), "", true) + ")/");
				} else if (!isCollection && odataVersion <= 3d) {
					drc.LZ("destinationid", navProperty);
				}
			}
			dkm query = (dkm) command.nF("query");
			bool produced = query != null && query.P();
			command.bZ((wE) new UAd(), drc, produced ? null : this);
			if (produced) {
				command.LA("Success", "true");
				command.cp();
			}
		}
		/// <summary>
		/// Determine the type of the link id by getting the associated column name
		/// Based on the type, generate and return link id.
		/// </summary>
		/// <param name="dataType">The data type of the key column.</param>
		/// <param name="id">Native Id</param>
		/// <param name="odataVersion">What version of OData is supported.</param>
		/// <param name="readLinkBase">The base link used in the read link. It will 
		/// prepended to the read link after the tableHref</param>
		/// <param name="convertToGMT">is ConvertToGMT property set to true</param>
		/// <param name="doProduce">indicates whether resultset is produced by driver
		/// or the engine must do it.</param>
		/// <returns>Return the link id in Microsoft's proprietary format.</returns>
		public string m(string dataType, string id, double odataVersion, string readLinkBase, bool convertToGMT, string option1, string option2, string option3, string option4, bool doProduce) {
			string linkId = UwA.q(dataType, id, odataVersion, readLinkBase, convertToGMT, option1, option2, option3, option4, doProduce);
			return linkId;
		}
		/// <summary>
		/// Process rows from the server and push them back to the client.
		/// </summary>
		/// <param name="response">An ODataXmlWrapper object representing the XML response
		/// to a command.</param>
		public void LJ(UlE response) {
			S.cp();
		}
		protected internal bool p = false;
	}
}
