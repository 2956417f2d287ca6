/*
 * Builds the WSDL text for one SOAP operation as a single string. c() derives the operation name
 * and falls back to "RSBCall" on any null or failure, and m() reuses that name for the request
 * element and for the response element and type (name plus "Response"). m() appends the sections
 * to one Cue builder in a fixed order: definitions, types, messages, portType, binding, service.
 * The message, portType, binding and service sections refer to each other only through names built
 * from the operation name, so those strings must stay in step.
 */
using System;

namespace dlo150p
{
	// Generates RSBSOAP.wsdl on the fly.
	internal sealed class Cya
	{
		/// <summary>
		/// The name comes from the full path of the object that Cmv.I().w() returns, passed through
		/// Cry and Cff.B. It is shortened at the first '.' only when that dot comes after the first
		/// character, so a name starting with '.' is kept whole.
		/// </summary>
		internal static string c() {
			// Cmv.I() is called twice, and a null from the first call leaves pr null, so the
			// fallback name is returned.
			CJt pr = Cmv.I () != null ? Cmv.I ().w() : null;

			if (pr != null) {
				try {
					Cry u = new Cry (pr.F ());
					string nm = Cff.B (u.Q ());

					int ind = nm.IndexOf ('.');
					if (ind > 0) {
						nm = Cuo.t (nm, 0, ind);
					}

					return nm;
				} catch (Exception) {
					;
				}
			}

			return "RSBCall";
		}

		/// <summary>
		/// For example, if c() yields "Orders", the request element is "Orders" and the response is
		/// "OrdersResponse". The argument list c.o feeds the request schema, pi decides which of
		/// those arguments are listed, and c.bxo becomes the service documentation.
		/// </summary>
		public string m(Chf c, Cat pi) {
			string sUrl = get_url ();
			string NS = "http://www.melmetro.com/ns?RsbOps/v2/anonymous/";
			string inXML = Cya.c ();
			string outXML = inXML + "Response";
			Cue sb = new Cue ();

			sb.Mj("<definitions name='MelmeTro' ")
				.Mj("targetNamespace='").Mj(NS).Mj("' ")
				.Mj("").Mj(NS).Mj("' ")
				.Mj("").Mj("http://schemas.xmlsoap.org/wsdl/soap/").Mj("' ")
				.Mj("").Mj("http://schemas.xmlsoap.org/wsdl/").Mj("'>\r\n");

			// schema
			sb.Mj("<types>\r\n");
			// The messages written next name the elements declared here as tns:inXML and
			// tns:outXML, so those names must match the ones passed in.
			this.write_types (sb, inXML, outXML, c.o, pi);
			sb.Mj("</types>\r\n");

			// messages
			this.write_message (sb, "soapReq", "tns:" + inXML);
			// "soapReq" and "soapResp" must be the same strings that are passed to write_port_type
			// below, or the port type points at messages that do not exist.
			this.write_message (sb, "soapResp", "tns:" + outXML);

			// port type
			this.write_port_type (sb, inXML, "soapReq", "soapResp");

			// binding
			this.write_binding (sb, inXML);

			// service
			this.write_service (sb, inXML, c.bxo, sUrl + "?@soap=");

			sb.Mj("</definitions>");

			string wsdl = sb.ToString ();
			return wsdl;
		}
			
		private string get_url() {
			string url = Cff.D ();
			return url;
		}

		/// <summary>
		/// Returns true when the count from pi.K("*").t() is above one. write_types then lists only
		/// the arguments that pi actually carries.
		/// </summary>
		private bool has_multi_values(Cat pi) {
			bool multiValues = pi.K ("*").t () > 1;
			return multiValues;
		}

		/// writes the binding section
		private void write_binding(Cue sb, string nam) {
			// The binding points at the portType named nam + "PortType" and uses document style
			// with literal bodies. Its soapAction is the namespace, then '#', then the operation
			// name.
			sb.Mj ("<binding name='").Mj (nam).Mj ("Binding' ")
				.Mj ("type='").Mj ("tns").Mj (':').Mj (nam).Mj ("PortType'>\r\n")
				.Mj ("<soap:binding transport='").Mj ("http://schemas.xmlsoap.org/soap/http").Mj ("'/>\r\n")
				.Mj ("<operation name='").Mj (nam).Mj ("'>\r\n")
				.Mj ("<soap:operation style='document' soapAction='").Mj ("http://www.melmetro.com/ns?RsbOps/v2/anonymous/").Mj ('#').Mj (nam).Mj ("'/>\r\n")
				.Mj ("<input>")
				.Mj ("<soap:body use='literal'/>")
				.Mj ("</input>\r\n")
				.Mj ("<output>")
				.Mj ("<soap:body use='literal'/>")
				.Mj ("</output>\r\n")
				.Mj ("</operation>\r\n").Mj ("</binding>\r\n");
		}

		/// Per WSDL Spec
		private void write_message(Cue sb, string op, string el) {
			sb.Mj ("<message name='").Mj (op).Mj ("'>\r\n")
				.Mj ("<part name='parameters' element='").Mj (el).Mj ("'/>\r\n")
				.Mj ("</message>\r\n");
		}

		/// <summary>
		/// The input and output message names must equal the names given to write_message.
		/// </summary>
		private void write_port_type(Cue sb, string nam, string soapIn, string soapOut) {
			sb.Mj ("<portType name='").Mj (nam).Mj ("PortType'>\r\n")
				.Mj ("<operation name='").Mj (nam).Mj ("'>\r\n")
				.Mj ("<input message='").Mj ("tns").Mj (':').Mj (soapIn).Mj ("'/>\r\n")
				.Mj ("<output message='").Mj ("tns").Mj (':').Mj (soapOut).Mj ("'/>\r\n")
				.Mj ("</operation>\r\n")
				.Mj ("</portType>\r\n");
		}

		/// writes the type elements for each type	
		private void write_types(Cue sb, string inType, string outType, ObjectList sl, Cat pi) {
			// RSBAttr and RSBItem are declared first because the response type written at the end
			// refers to tns:RSBItem.
			bool multiValues = has_multi_values (pi);

			sb.Mj ("<schema targetNamespace='").Mj ("http://www.melmetro.com/ns?RsbOps/v2/anonymous/").Mj ("' ")
				.Mj ("").Mj ("http://www.w3.org/2001/XMLSchema").Mj ("' ")
				.Mj ("elementFormDefault='qualified'>\r\n")
				.Mj ("<complexType name='RSBAttr'>\r\n")
				.Mj ("<sequence>\r\n")
				.Mj ("<element name='Name' type='string' />\r\n")
				.Mj ("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n")
				.Mj ("</sequence>\r\n")
				.Mj ("</complexType>\r\n")
				.Mj ("<complexType name='RSBItem'>\r\n")
				.Mj ("<sequence>\r\n")
				.Mj ("<element name='Attr' type='tns:RSBAttr' minOccurs='0' maxOccurs='unbounded' />\r\n")
				.Mj ("</sequence>\r\n")
				.Mj ("</complexType>\r\n")
				.Mj ("<element name='").Mj (inType).Mj ("'>\r\n")
				.Mj ("<complexType><sequence>\r\n");

			// The element matched in the exposed schema should be the attribute name
			// with the return type hints removed

			int i = 0;
			while (i < sl.t ()) {
				CfP arg = (CfP)sl.e (i);
				string name = arg.U;

				// If pi.J throws, count stays 0. In multi-value mode that argument is then left
				// out of the schema.
				int count = 0;
				try {
					count = pi.J (name);                 // check if val is in the pi
				} catch (Exception) { }

				// Every argument is emitted when pi has at most one attribute; otherwise only
				// those for which pi.J returns a positive count.
				if (!multiValues || count > 0) {
					string max = "1";

					// check type hints
					if (name.IndexOf ('#') > 0) {
						name = Cuo.t (name, 0, name.Length - 1);
						max = "unbounded";
					}

					sb.Mj ("<element name='").Mj (name).Mj ("' type='string' minOccurs='0' maxOccurs='").Mj (max).Mj ("' />\r\n");
				}
				i++;
			}

			// The response is a named complex type holding any number of Item elements, plus a
			// global element of the same name that uses that type.
			sb.Mj ("</sequence></complexType>\r\n")
				.Mj ("</element>\r\n")
				.Mj ("<complexType name='").Mj (outType).Mj ("'><sequence>\r\n")
				.Mj ("<element name='Item' type='tns:RSBItem' minOccurs='0' maxOccurs='unbounded'/>")
				.Mj ("</sequence></complexType>\r\n")
				.Mj ("<element name='").Mj (outType).Mj ("' type='tns:").Mj (outType).Mj ("' />\r\n")

				.Mj ("</schema>\r\n");
		}

		/// writes a service name
		private void write_service(Cue sb, string nam, string desc, string url) {
			// The port binds to nam + "Binding", the name that write_binding produces.
			sb.Mj ("<service name='").Mj (nam).Mj ("Service'>\r\n")
				.Mj ("<documentation>").Mj (desc).Mj ("</documentation>\r\n")
				.Mj ("<port name='").Mj (nam).Mj ("Port' binding='").Mj ("tns").Mj (':').Mj (nam).Mj ("Binding'>\r\n")
				.Mj ("<soap:address location='").Mj (url).Mj ("'/>\r\n")
				.Mj ("</port>\r\n")
				.Mj ("</service>\r\n");
		}
	}
}
