/*
 * Merges two Accounts, Customers or Vendors in QuickBooks. Execute copies the caller's inputs into
 * a new Message and applies the connection and qbXML version settings. ProcessMerge resolves the
 * from and to objects through FindListItem, which runs the matching query to get each ListID and
 * EditSequence. It then writes a ListMergeRq document by hand and sends it as raw XML through
 * HostQueryMessage. The outcome is pushed as one output row with success and, on failure, the
 * error message.
 */
using System;
using System.Text;
using rsb;

namespace QbXmlRequests {
    //The procedure class for listmerge.
	internal class ListMergeOperation : QbRequestBuilder, IRequestProcessor, IResponseSink {
		public void Execute(RequestContext context) {
			// Context and Message must be set here before ProcessMerge runs, because FindListItem
			// builds its lookups from both.
			Context = context;
			Message = context.MB();

			//Transfer the parameters from the query to the dataconstraints parameters.
			FlagHelper.Dg(context.MO(), Message, false);
            ConnectionSettingsBuilder.ApplyConnectionParameters(context, Message);
			ConnectionSettingsBuilder.ApplyQbxmlVersion(context, Message);

            ProcessMerge(context);
		}
		
        public void ProcessMerge(RequestContext context) {
			string user = Message.TK("user");
			string version = Message.TK("");
			string mergeType = context.TF("Type");
			string fromId = context.TF("MergeFromId");
			string fromName = context.TF("MergeFromName");
			string toId = context.TF("MergeToId");
			string toName = context.TF("MergeToName");
			bool overwriteShipTo = FlagHelper.Z(context.TF("OverwriteDuplicateShipToAddr"), false);
			// Each side needs an id or a name. If both are given, both are put on the lookup
			// request.
			if (FlagHelper.rW(fromId) && FlagHelper.rW(fromName)) {
				throw ErrorFactory.b("500", "Either the {0} or {1} must be specified.", "MergeFromId", "MergeFromName");
			}
			if (FlagHelper.rW(toId) && FlagHelper.rW(toName)) {
				throw ErrorFactory.b("500", "Either the {0} or {1} must be specified.", "MergeToId", "MergeToName");
			}
			// Both lookups run before any XML is built and outside the try block. An object that
			// cannot be found therefore surfaces as a thrown error rather than as a row with
			// success False.
			ListReference mergeFrom = this.FindListItem(mergeType, fromId, fromName);
			ListReference mergeTo = this.FindListItem(mergeType, toId, toName);
			InfoBuilder xml = new InfoBuilder();
			xml.MP("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			xml.MP("<?qbxml version=\"" + version + "\"?>");
			xml.MP("<QBXML><QBXMLMsgsRq onError=\"stopOnError\"><ListMergeRq>");
			xml.MP("<ListMergeType>" + mergeType + "</ListMergeType>");
			xml.MP("<MergeFrom><ListID>" + mergeFrom.N("id") + "</ListID><EditSequence>" + mergeFrom.N("editsequence") + "</EditSequence></MergeFrom>");
			xml.MP("<MergeTo><ListID>" + mergeTo.N("id") + "</ListID><EditSequence>" + mergeTo.N("editsequence") + "</EditSequence></MergeTo>");
			// The SameShipAddrOk element is written only when the number read from the first part
			// of the version is above 8. The flag is written as '1' for true and '0' otherwise.
			if (FlagHelper.G(StringHelpers.h(version, ".")[0], 0) > 8) {
				xml.MP("<SameShipAddrOk>" + (overwriteShipTo ? new StringBuilder().Append(1).Append("").ToString() : new StringBuilder().Append(0).Append("").ToString()) + "</SameShipAddrOk>");
			}
			xml.MP("</ListMergeRq></QBXMLMsgsRq></QBXML>");
			Message.EB("rawxml", xml.ToString());
			Records.Clear();
			// Any failure of the merge call is caught and turned into success False with the
			// innermost exception's message. The output row is pushed in both cases.
			try {
				((RequestProcessor)(object) context).Iu((IRequestProcessor)(object) new HostQueryMessage(), Message, (IResponseSink)(object) this);
				context.EJ("success", "True");
			}catch (System.Exception ex) {
				context.EJ("success", "False");
				context.EJ("errormessage", ex.GetBaseException().Message);
			}
			context.MK();
		}

		private ListReference FindListItem(string type, string id, string name) {
			ListReference reference = new ListReference();
			ResponseData request = Context.MB();
			// The lookup request starts as a copy of Message, so the connection settings carry
			// over to the query.
			FlagHelper.Dg(Message, request, false);
			if (!FlagHelper.rW(id)) {
				request.EB("id", id);
			}
			if (!FlagHelper.rW(name)) {
				request.EB("name", name);
			}
			string foundId = "";
			string editSequence = "";
			ResponseData[] results = null;
			// Type is matched case-insensitively. Any type other than account, customer or vendor
			// leaves results null and ends in the not-found error.
			if (type.ToLower().Equals("account")) {
				results = ((RequestProcessor)(object)(Context)).Es((IRequestProcessor)(object) new AccountQuery(), request);
			}else if (type.ToLower().Equals("customer")) {
				results = ((RequestProcessor)(object)(Context)).Es((IRequestProcessor)(object) new CustomerQuery(), request);
			}else if (type.ToLower().Equals("vendor")) {
				results = ((RequestProcessor)(object)(Context)).Es((IRequestProcessor)(object) new VendorQuery(), request);
			}
			if (results == null || results.Length == 0) {
				string code = "500";
                string message = "Could not find {0} with {1}.";
                object[] args = new object[2];
                args[0] = type;
                // The message names the object by Name when FlagHelper.rW holds for the id,
                // otherwise by Id.
                args[1] = FlagHelper.rW(id) ? "Name '" + name + "'." : "Id '" + id + "'.";
				throw ErrorFactory.b(code, message, args);
			}

			// When several rows come back, the id and edit sequence of the last row are the ones
			// kept.
			foreach(ResponseData result in results) {
				foundId = result.TK("id");
				editSequence = result.TK("editsequence");
			}
			reference.N("id", foundId);
			reference.N("editsequence", editSequence);
			return reference;
		}

		public string BuildDescriptor() {
			InfoBuilder info = new InfoBuilder();
			info.MP("<rsb:info title='ListMerge' description='Merge two Accounts, Customers, or Vendors. Requires QBXML Version 7.0 or higher.' >");
			info.MP("<input name='Type'                           required='true'      desc='The type of the object to be merged.' values='Account,Customer,Vendor'  />");
			info.MP("<input name='MergeFromId'                    required='false'     desc='The Id of the object to be merged into another object. Either the name or Id must be specified for the From object.'  />");
			info.MP("<input name='MergeFromName'                  required='false'     desc='The name of the object to be merged into another object. Either the name or Id must be specified for the From object.'  />");
			info.MP("<input name='MergeToId'                      required='false'     desc='The Id of the object into which another object is merged. Either the name or Id must be specified for the To object.'  />");
			info.MP("<input name='MergeToName'                    required='false'     desc='The name of the object into which another object is merged. Either the name or Id must be specified for the To object.'  />");
			info.MP("<input name='OverwriteDuplicateShipToAddr'   required='false'     desc='If set to true, shipping addresses with the same name will be overwritten with the addresses in the object you are merging to.'  />");
			info.MP("<output name='Success'       desc='Whether the two objects were successfully merged.'  />");
			info.MP("<output name='ErrorMessage'  desc='The error message if there is a failure.'  />");
			info.MP("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		public void CollectResult(ResponseData data) {
			ResponseRow row = ((ResponseAccessor)(object)data).y();
			Records.Add(row);
		}

	}
}
