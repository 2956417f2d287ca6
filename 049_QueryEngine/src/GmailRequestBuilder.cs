using System;
using System.Collections.Generic;

namespace QueryEngine {

	///	<summary>
	///	<para>
	///	Encapsulates logic for generating the query for the REST Messages resource.
	///	</para>
	///	<para>
	///	This query component is used by the Messages table, the View_Users_Messages,
	///	and the View_Labels_Messages views.	<c>The Messages/Messages (Query Messages)</c> command
	///	also utilizes this component.
	///	</para>
	///	<para>
	///	This query component supports the following filtering operations:
	///	<ul>
	///	<li>AND filtering operation (on a single field).</li>
	///	<li>IN filtering operation (on a single field).</li>
	///	</ul>
	///	</para>
	///	</summary>
	///	
	internal class GmailRequestBuilder : FilterProcessor {
			
		private string pageToken;
		private FilterCondition currentCondition;
		private string currentKey;
		private bool idOnly = false;
		private bool inOrGroup = false;
		private bool needsBody = false;
		private bool includeAttachments = true; 

		///	<summary>
		///	<para>
		///	Constructs a new Query instance that is already initialized with the query IR and
		///	handles the transformation of this IR into a REST query.
		///	</para>
		///	</summary>
		///	<param name="request">
		///	The IR containing the query to perform.
		///	</param> 
		///	<param name="resource">
		///	Contains informtion regarding the entitycontainer and model
		///	for which this query is being applied to.
		///	</param> 
			
		public GmailRequestBuilder(IQueryNode request, ColumnCollection2 resource)  : base(request, resource) {

		}
			
			
		///	<summary>
		///	<para>
		///	Generates a reasonable REST query based on the information provided by the
		///	server IR.
		///	</para>
		///	</summary>
			
		public override bool AcceptProjection(ColumnBase column) {

			// Any projected column other than Id or ThreadId marks the query as needing message
			// bodies. The flag is sticky, so once any projection sets it, later Id or ThreadId
			// columns leave it set.
			this.needsBody = needsBody || !StringUtil.EqualsIgnoreCase(column.GetName(), "Id") && !StringUtil.EqualsIgnoreCase(column.GetName(), "ThreadId");
			bool result = true;

			return result;
		}
			
		/// <summary>
		/// The order matters. Labels and paging are added first, label lists are expanded, the
		/// search-query filters are then folded into "q", and only after that is the URL built from
		/// what remains.
		/// </summary>
		protected internal override void OnProcessed() {
			string l = this.Output.LookupValue("other:labelId");

			// The table's label id is added only for SELECT and only when no single message id is
			// requested, because a by-id fetch must not be narrowed by label.
			if(base.Configuration == CommandKind.Select && !StringUtil.IsNullOrEmpty(l) && !this.idOnly) {
				this.AcceptedFilters.Put("labelId", new FilterCondition("labelIds", l));
			}

			if(!StringUtil.IsNullOrEmpty(this.pageToken)) {
				this.AcceptedFilters.Put("pageToken", new FilterCondition("pageToken", this.pageToken));
			}

			if(this.AcceptedFilters.ContainsKey("includeattachmentdata")) {
				this.AcceptedFilters.Remove("includeattachmentdata");
			}

			// A comma-separated labelIds value is split into one labelIds parameter per label,
			// keyed labelids0, labelids1 and so on, so the keys stay distinct. For example, "A,B"
			// gives two parameters.
			if(this.AcceptedFilters.ContainsKey("labelids")) {

				string[] labels = StringUtil.Split(((FilterCondition)this.AcceptedFilters.Get("labelids")).GetValue(), ",");
				this.AcceptedFilters.Remove("labelids");

				for(int i = 0; i < labels.Length; i++) {
					this.AcceptedFilters.Put("labelids" + i, new FilterCondition("labelIds", labels[i]));
				}
			}
			this.BuildSearchQuery();
			this.Label = FilterProcessor.ToColumnList(AcceptedFilters, GmailEndpoints.GetEndpoints(base.Configuration, Output.GetColumn()), true, true );
		}

		/// <summary>
		/// This folds every condition whose column is marked as a query filter, plus a composed OR
		/// group, into one space-separated "q" parameter. The folded entries are removed from
		/// AcceptedFilters, and if none are found no "q" is added.
		/// </summary>
		private void BuildSearchQuery() {

			TextBuilder sb = new TextBuilder();

			string[] keys = StringUtil.GetKeys(this.AcceptedFilters);
			for(int i = 0; i < keys.Length; i++) {

				string key = keys[i];
				FilterCondition bodypart = (FilterCondition)this.AcceptedFilters.Get(key);

				// A condition whose target is null, such as the synthetic pageToken or OR entries,
				// is never treated as a field term. The OR entry is matched by its key in the next
				// branch instead.
				if(bodypart.GetTarget() != null && StringUtil.ToBoolean(bodypart.GetTarget().GetFacetValue("other:queryFilter"), false)) {
					string field = bodypart.GetName();
					string value = bodypart.GetValue();

					sb.Append(field).Append(":").Append(value).Append(" ");   
					this.AcceptedFilters.Remove(key);
				}else if(StringUtil.EqualsIgnoreCase(key, "OR")) {
					sb.Append(bodypart.GetValue());   
					this.AcceptedFilters.Remove(key);
				}
			}

			if(sb.Length() > 0) {
				this.AcceptedFilters.Put("q", new FilterCondition("q", sb.ToString().Trim()));
			}
		}

		public override bool VisitFilter(ExpressionBase expression, TypedList<FilterCondition> conditions, bool flag) {

			bool result;

			if(expression is BinaryExpression) {
				TextBuilder cSb = new TextBuilder();

				// The OR flag is set before each side is visited because a nested BinaryExpression
				// on the left resets it. Without the second assignment, the right side would see
				// the inner group's value.
				this.inOrGroup = ((BinaryExpression)expression).GetConnective() == Connective.Or;
				bool leftAccepted = this.VisitFilter(((BinaryExpression)expression).GetLeft(), conditions, flag);
				string lOperator = this.currentKey;
				FilterCondition lnameValueBodyPart = this.currentCondition;

				this.inOrGroup = ((BinaryExpression)expression).GetConnective() == Connective.Or;
				bool rightAccepted = this.VisitFilter(((BinaryExpression)expression).GetRight(), conditions, flag);

				// An OR group is accepted only when both sides are accepted. The left text is
				// reused as-is when it is already a composed OR, so "a OR b OR c" nests as one
				// growing string. Each plain side is wrapped as (name:"value").
				if(((BinaryExpression)expression).GetConnective() == Connective.Or) {

					this.inOrGroup = false;

					if(leftAccepted && rightAccepted) {
						if(StringUtil.EqualsIgnoreCase(lOperator, "OR")) {
							cSb.Append(lnameValueBodyPart.GetValue());
						} else {
							cSb.Append("(").Append(lnameValueBodyPart.GetName()).Append(":\"").Append(lnameValueBodyPart.GetValue()).Append("\")");
						}
						// The right side is always formatted as a plain (name:"value") term. This
						// holds even if it came from a nested OR, because only the left operand is
						// checked for the "OR" key.
						cSb.Append("  OR ").Append("(").Append(this.currentCondition.GetName()).Append(":\"").Append(this.currentCondition.GetValue()).Append("\")");
						// The composed group is stored under the key "OR" with an empty name.
						// BuildSearchQuery then appends its value verbatim instead of formatting
						// it as field:value.
						this.currentKey = "OR";
						this.currentCondition = new FilterCondition("", cSb.ToString());
					}
				}
				result = leftAccepted && rightAccepted;

			} else {
				result = base.VisitFilter(expression, conditions, flag);
			}

			// Inside an OR group the leaf conditions are not stored individually. Only the final
			// composed condition is put into AcceptedFilters, once the group's flag has been
			// cleared.
			if(result) {
				if(!this.inOrGroup) {
					this.AcceptedFilters.Put(this.currentKey.ToLower(), this.currentCondition);
				}
				result = this.IsFullFilter(this.currentCondition.GetTarget(), this.currentCondition.GetOperator());
			}

			return result;
		}

		private bool IsFullFilter(ColumnMetadata column, AtomKind kind) {
			// A column flagged as a partial filter, or any LIKE condition, is only partly
			// satisfied by the server. A client-side validation note is recorded so the engine
			// re-checks the rows, and false is returned to say the filter is not fully handled.
			bool isPartialFilter = (column != null && StringUtil.ToBoolean(column.GetFacetValue("other:isPartialFilter"), false)) || kind == AtomKind.Like;
			if(isPartialFilter) {
				base.Rejected.Add(new ValidationNote(QueryValidator.SyncRootA, ExecutionLevel.Client)); 
			}
			return !isPartialFilter;
		}

		public override bool TryAddCondition(AtomKind operatorKind, FilterOperand left, FilterOperand right, bool negated) {

			bool filterable = StringUtil.ToBoolean(left.Column.GetFacetValue("other:filterable"), false);
			bool supported = ColumnBinder.SupportsOperator(left.Column.GetFacetValue("other:supportedoperators"), operatorKind);
			bool queryFilter = StringUtil.ToBoolean(left.Column.GetFacetValue("other:queryFilter"), false);
			bool isEmail = StringUtil.ToBoolean(left.Column.GetFacetValue("other:isEmail"), false);

			// Inside an OR group only columns that map to the search query syntax can be accepted,
			// because the group must become a single "q" expression.
			if(!filterable || !supported || (this.inOrGroup && !queryFilter)) {
				return false;
			} else {

				left.Text = StringUtil.FirstNonEmpty(left.Column.GetFacetValue("other:filtername"), left.Text);

				if(isEmail) {
                    // When an address appears as "Name <addr>", only the text between the angle
                    // brackets is kept for the search term.
                    if (StringUtil.Contains(right.Text, "<", false) && StringUtil.Contains(right.Text, ">", false)) {
                        right.Text = StringUtil2.Substring(right.Text, (right.Text.IndexOf("<") + 1), right.Text.IndexOf(">"));
                    }
				}

				// A precision of 6 identifies date columns here. Their comparisons become
				// after:/before: search terms with a one-day widening, because the operators
				// compare against whole dates.
				if(left.Column.GetPrecision() == 6) {

					DateTimeValue asg = new DateTimeValue().Parse(right.Text);
					// For equality the left name is emptied, and the right becomes a range around
					// the date. For example, 2020/03/10 yields "after:2020/03/09 or
					// before:2020/03/11". The later AddDays(2) is relative to the already shifted
					// date.
					if(operatorKind == AtomKind.Equal) {
						asg.AddDays(-1);
						left.Text = "";
						right.Text = "after:" + asg.Format("yyyy/MM/dd");
						asg.AddDays(2);
						right.Text = right.Text + " or before:" + asg.Format("yyyy/MM/dd");
					}

					// For > and >=, the date is moved back one day, so 2020/03/10 becomes
					// after:2020/03/09. For < and <=, it moves forward one day, so
					// before:2020/03/11. The strict and inclusive operators therefore produce the
					// same term.
					if(operatorKind == AtomKind.GreaterThanOrEqual || operatorKind == AtomKind.GreaterThan) {
						left.Text = "after";
						asg.AddDays(-1);
						right.Text = asg.Format("yyyy/MM/dd");
					} else if(operatorKind == AtomKind.LessThanOrEqual || operatorKind == AtomKind.LessThan) {
						left.Text = "before";
						asg.AddDays(1);
						right.Text = asg.Format("yyyy/MM/dd");
					}
				} else if(queryFilter && base.Configuration == CommandKind.Select) {
					// Non-date search terms are quoted so that values with spaces stay one term,
					// but only for SELECT.
					right.Text = "\"" + right.Text + "\"";
				}
 
				this.currentKey = left.Text;
				this.currentCondition = new FilterCondition(left.Text, right.Text, operatorKind, left.Column);
				// Equality on a hidden column (the message id) switches the request to a
				// single-message fetch. The flag is only ever set, never cleared, within one
				// builder.
				this.idOnly |= (left.Column.IsHidden() && operatorKind == AtomKind.Equal);

				// IncludeAttachmentData is read here as a switch and later removed from
				// AcceptedFilters in OnProcessed, so it is never sent as a URL parameter.
				if(StringUtil.EqualsIgnoreCase(left.Text, "IncludeAttachmentData")) {
					includeAttachments = StringUtil.ToBoolean(right.Text, true);
				}
			}

			return true;

		}

		/// <summary>
		/// When true, this builds a raw MIME message from the
		/// to/from/subject/content/cc/bcc/attachmentpath conditions. Otherwise it writes the
		/// remaining non-indexed conditions as a flat JSON object with lower-cased names. A missing
		/// value becomes an empty string.
		/// </summary>
		public string BuildBody(bool ischangedvalueandselectupdate) {
				
			if(ischangedvalueandselectupdate) {
				string text = GetValue("to");
				string from = GetValue("from");
				string subject = GetValue("subject");
				string content = GetValue("content");
				string cc = GetValue("cc");
				string bcc = GetValue("bcc");
				string path = GetValue("attachmentpath");

				TypedList<string> attachments = new TypedList<string>();
				attachments.Add(path);

				string mime = GmailRequestBuilder.BuildMimeMessage(text, from, subject, content, attachments, cc, bcc);
				return GmailRequestBuilder.WrapRawMessage(StringUtil.EncodeBase64(mime));

			} else {

				XPathJsonWriter jSb = new XPathJsonWriter();

				string[] keys = StringUtil.GetKeys(this.ConditionsByName);
				for(int i = 0; i < keys.Length; i++) {

					string key = keys[i];
					FilterCondition vp = (FilterCondition)this.ConditionsByName.Get(key);

					if(vp.GetTarget().IsIndexed()) {
						continue;
					}

					jSb.AddXPathValue("/json/" + vp.GetName().ToLower(), vp.GetValue(), JsonNode<JsonNodeItem>.TypeLiteral);
				}

				return jSb.ToString();
			}

		}

		/// <summary>
		/// Headers are separated by bare "\n". From, Cc and Bcc are written only when non-empty,
		/// while To is always written. The subject is sent as an RFC 2047 base64 encoded-word, so
		/// non-ASCII text survives in the header.
		/// </summary>
		public static string BuildMimeMessage(string text, string from, string subject, string content, TypedList<string> attachments, string cc, string bcc) {

			TextBuilder msb = new TextBuilder();

			msb.Append("To: ").Append(text).Append("\n");
			if(!StringUtil.IsNullOrEmpty(from)) {
				msb.Append("From: ").Append(from).Append("\n");
			}

			if(!StringUtil.IsNullOrEmpty(cc)) {
				msb.Append("Cc: ").Append(cc).Append("\n");
			}

			if(!StringUtil.IsNullOrEmpty(bcc)) {
				msb.Append("Bcc: ").Append(bcc).Append("\n");
			}

			// The subject is base64-encoded before it is wrapped as =?utf-8?B?...?=, so this
			// encoding must yield UTF-8 bytes to match the declared charset.
			subject = StringUtil.EncodeBase64(subject);
			msb.Append("Subject: ").Append("=?utf-8?B?" + subject + "?=").Append("\n");

			msb.Append("MIME-Version: 1.0\n");
			msb.Append("Content-Type: multipart/mixed; boundary=\"").Append("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Append("\"\n\n");

			msb.Append("--").Append("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Append("\n");
			// The opening boundary is written even when there is no text content. In that case the
			// first part has no headers before the next boundary.
			if(!StringUtil.IsNullOrEmpty(content)) {
				msb.Append("Content-Type: text/plain; charset=us-ascii\n");
				msb.Append("Content-Transfer-Encoding: 7bit\n\n");
				msb.Append(content).Append("\n");
			}

			// The count is re-read on each pass because ExpandWildcard appends the matched files
			// to this same list. The entries added this way are then processed later in the same
			// loop.
			for(int i = 0; i < attachments.CountItems(); i++) {

				string path = attachments.GetAt(i);

				// Null or empty paths are skipped, so a missing AttachmentPath produces a message
				// with no attachment parts.
				if(StringUtil.IsNullOrEmpty(path)) {
					continue;
				}

				if(StringUtil.HasWildcard(path)) {
					GmailRequestBuilder.ExpandWildcard(path, attachments);
					continue;
				}

				string filename = Helpers.GetFileName(path);

				msb.Append("--").Append("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Append("\n");
				msb.Append("Content-Type: application/octet-stream; name=").Append(filename).Append("\n");
				msb.Append("Content-Transfer-Encoding: base64\n");
				msb.Append("Content-Disposition: attachment; filename=").Append(filename).Append("\n\n");
				msb.Append(GmailRequestBuilder.EncodeFileBase64(path)).Append("\n");
			}

			// The closing delimiter has a trailing "--" and ends the multipart body.
			msb.Append("--").Append("####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####").Append("--").Append("\n");

			string result = msb.ToString();
			return result;

		}

		///	<summary>
		///	<para>
		///	Takes a path to the file and appends the file path to the given attachments
		///	list. This function accepts a path that uses the wildcard character (*),
		///	and searches all files under the path that match the path/file name.
		///	</para>	
		///	</summary>
			
		private static void ExpandWildcard(string path, TypedList<string> attachments) {

			try {
					
				// Every match found for the wildcard path is appended. Matches that still contain
				// a wildcard are dropped so that expansion cannot loop back on itself.
				string[] paths = StringUtil.FindFiles(path, "*");

				foreach(string item in paths) {
					if(!StringUtil.HasWildcard(item)) {
						attachments.Add(item);
					}
				}
					
			} catch(System.Exception e) {
				throw new TimeParseException(ExceptionFormatter.Format(e));
			}
		}

		///	<summary>
		///	<para>
		///		Performs a Base64Encoding on the file.
		///	</para>	
		///	</summary>
			
		private static string EncodeFileBase64(string path) {
				
			// The whole file is read into one buffer sized from its length, so the memory used
			// grows with the attachment size. Any read or encode failure is rethrown as a
			// SinkException carrying the original message.
			BufferedFileReader base64_stream = null;
			Base64Encoder msb = new Base64Encoder();

			FileSource fs = new FileSource(path);
			byte[] buffer = new byte[fs.GetLength()];

			try {
				base64_stream = new BufferedFileReader(fs);
				base64_stream.ReadFully(buffer);

				msb.Write(buffer, 0, buffer.Length);
				return StringUtil.BytesToString(msb.GetBytes());

			} catch(System.Exception e) {

				throw new SinkException("", StringUtil.GetMessage(e));
			}
		}

		/// <summary>
		/// The Gmail send endpoint expects the encoded MIME text in a JSON body under "raw".
		/// </summary>
		public static string WrapRawMessage(string raw) {
				
			XPathJsonWriter msb = new XPathJsonWriter();
			msb.AddXPathValue("/json/raw", raw, JsonNode<JsonNodeItem>.TypeLiteral);

			string result = msb.ToString();
			return result;
		}

		private string GetValue(string name) {

			FilterCondition condition = (FilterCondition)this.ConditionsByName.Get(name);

			if(condition != null) {
				return condition.GetValue();
			} else {
				return "";
			}
		}

		/// <summary>
		/// The paging value carries either a message id as "id=&lt;value&gt;", which selects a
		/// single message fetch, or an opaque next-page token. Only the first two pieces of a split
		/// on "=" are used.
		/// </summary>
		public void ApplyTokenOrId(string metadata) {

			if(StringUtil.StartsWith(metadata, "id=", false)) {

				string[] metadatapart = StringUtil.Split(metadata, "=");

				AcceptedFilters.Put(metadatapart[0], new FilterCondition(metadatapart[0], metadatapart[1]));
				idOnly = true;

			} else {
				pageToken = metadata;
			}
		}

		public bool IsIdOnly() {
			bool result = idOnly;
			return result;
		}

		public bool IncludeAttachments() {
			bool result = includeAttachments;
			return result;
		}

		public bool NeedsBody() {
			bool result = needsBody;
			return result;
		}
	}

	///	<summary>
	///	<para>
	///	The <c>query strategy</c> is like a factory for creating instances of the query object.
	///	The Request IR is passed to <c>Prepare</c> where you should perform logic on whether to
	///	use the <c>query</c> or <c>querydomleg</c> query engines to process the query.
	///	</para>
	///	</summary>
	///	
	internal class GmailRequestFactory : GuardedFilterHandler {
		/// <summary>
		/// This holds the table settings resolved in CreateHandler. It stays null if resolution
		/// throws a SinkException, which is swallowed, and LookupFunction checks it for null.
		/// </summary>
		internal CacheKey connectionSettings;

		///	<summary>
		///	<para>
		///	Creates a new instance of the <c>query engine</c>. 
		///	</para>
		///	</summary>
		///	<param name="query">
		///	The Query IR to process
		///	</param>
		///	<returns>
		///	An instance of the query engine to run.
		///	</returns>
		///	
		protected internal override FilterHandlerBase CreateHandler(ColumnCollection2 query, IQueryNode request) {

			try {
				this.connectionSettings = ColumnBinder.ResolveTable(this.provider, request.GetTableName(), true);
			} catch(SinkException) {

			}
			GmailRequestBuilder lquery = new GmailRequestBuilder(request, query);
			lquery.SetOutput(connectionSettings);
				
			return lquery;
		}

		///	<summary>
		///	<para>
		///	Allows a derived connector to force use of the legacy query engine based on a given predicate.
		///	</para>
		///	</summary>

		protected internal override bool IsLimitAllowed(ExpressionBase predicate) {
			bool result = false;
			return result;
		}
			
		///	<summary>
		///	<para>
		///	Called only during a GetData run.
		///	</para>
		///	<para>
		///	Enables the derived class to emit a default IDataReader or if a non-null value is returned
		///	make the select operation a NoOp. When this happens the non-null IDataReader value is returned
		///	to the caller as a result. This is useful in cases where an empty select on a one-to-many relationship
		///	should result in an empty data reader instead of an exception being thrown.
		///	</para>
		///	</summary>
			
		protected internal override object LookupFunction(string table, string column) {

			// A MessageId lookup on Attachments, and an Id lookup on a label table, return an
			// empty cardinality so the engine does not treat the select as a no-op.
			if(StringUtil.EqualsIgnoreCase(table, "Attachments") && StringUtil.EqualsIgnoreCase(column, "MessageId")) {
				return new PlanCardinality(PlanCardinality.Kind.Empty, -1);

			} else if(this.connectionSettings != null && StringUtil.EqualsIgnoreCase(this.connectionSettings.LookupValue("other:hasEmails"), "true") && StringUtil.EqualsIgnoreCase(column, "Id")) {
				return new PlanCardinality(PlanCardinality.Kind.Empty, -1);

			} else {
				return null;
			}
		}
	}

	///	<summary>
	///	<para>
	///	Helper class that provides a set of core functions for REST based connectors.
	///	</para>
	///	</summary>
	///	
	internal class GmailEndpoints {

		///	<summary>
		///	<para>
		///	Helper method to get an array of relative URLs based on a datasource operation.
		///	</para>
		///	</summary>
			
		public static string[] GetEndpoints(CommandKind operation, string entity) {

			if(StringUtil.EqualsIgnoreCase(entity, "users")) {
				if(operation == CommandKind.Select) return new string[] {"users/me/profile"};
			}

			if(StringUtil.EqualsIgnoreCase(entity, "labels")) {
				switch(operation) {
				case CommandKind.Select:
					return new string[] {"users/me/labels", "users/me/labels/{id}"};
				case CommandKind.Insert:
					return new string[] {"users/me/labels"};
				case CommandKind.Delete:
					return new string[] {"users/me/labels/{id}"};
				}
			}

			if(StringUtil.EqualsIgnoreCase(entity, "filters")) {
				switch(operation) {
				case CommandKind.Select:
					return new string[] {"users/me/settings/filters", "users/me/settings/filters/{id}"};
				case CommandKind.Insert:
					return new string[] {"users/me/settings/filters"};
				case CommandKind.Delete:
					return new string[] {"users/me/settings/filters/{id}"};
				}
			}

			if(StringUtil.EqualsIgnoreCase(entity, "messages")) {
				switch(operation) {
				case CommandKind.Select:
					// The first endpoint is used for listing; the entries with {id} or {threadId}
					// are used when that key is filtered.
					return new string[] {"users/me/messages", "users/me/messages/{id}", "users/me/threads/{threadId}"};
				case CommandKind.Insert:
					return new string[] {"users/me/messages/send"};
				case CommandKind.Delete:
					return new string[] {"users/me/messages/{id}"};
				}
			}

			if(StringUtil.EqualsIgnoreCase(entity, "threads")) {
				switch(operation) {
				case CommandKind.Select:
					return new string[] {"users/me/threads", "users/me/threads/{id}"};
				case CommandKind.Delete:
					return new string[] {"users/me/threads/{id}/trash"};
				}
			}

			if(StringUtil.EqualsIgnoreCase(entity, "history")) {
				if(operation == CommandKind.Select) return new string[] {"users/me/history"};
			}

			if(StringUtil.EqualsIgnoreCase(entity, "attachments")) {
				if(operation == CommandKind.Select) return new string[] {"users/me/messages/{messageId}", "users/me/messages/{messageId}/attachments/{id}"};
			}

			// Any entity not matched above, which includes per-label tables, falls back to the
			// messages endpoints. An unsupported operation returns null.
			switch(operation) {
			case CommandKind.Select:
				return new string[] {"users/me/messages", "users/me/messages/{id}", "users/me/threads/{threadId}"};
			case CommandKind.Insert:
				return new string[] {"users/me/messages/send"};
			case CommandKind.Delete:
				return new string[] {"users/me/messages/{id}"};
			default:
				return null;
			}
		}
	}

	///	<summary>
	///	<para>
	///	Helper class that provides helper functions for REST based connectors.
	///	</para>
	///	</summary>
	///	
	internal class GmailRequestHelper {

		///	<summary>
		///	<para>
		///	Provides a map from which we will search the response to find a value at a given path. If this
		///	map contains the value we search for in a response and there is a non-null, non-empty value already
		///	in the response buffer in the designated property we will throw an exception. If a value is null or
		///	empty we will set the value at the name node provided as the value mapped to this node. The format for the
		///	contents of the map is as follows:
		///	</para>
		///	<list type="bullet">
		///	<listheader>
		///	<term>Syntax</term>
		///	<description>Description</description>
		///	</listheader>
		///	<item>
		///	<term>Node</term>
		///	<description>Represents the full path in any response from which we may expect an error. In most cases
		///	this will be a <c>boolean</c> or <c>number</c> node, but we will attempt to search as a string representation
		///	of the type.
		///	</description>
		///	</item>
		///	<item>
		///	<term>NameNode</term>
		///	<description>
		///	Represents the path to the name we want to search and compare with a potential error. This should probably
		///	have an error type indicator in it to mitigate potential name collisions.
		///	</description>
		///	</item>
		///	<item>
		///	<term>MessageNode</term>
		///	<description>Represents the string path where we would expect to find the error message.</description>
		///	</item>
		///	</list>
		///	</summary>
			
		public static SynchronizedTable<string, string[]> GetErrorPaths() {
			
			SynchronizedTable<string, string[]> map = new SynchronizedTable<string, string[]>();
				
			map.Swap("errormessagepath", new string[] {"/json/error/message"});
			map.Swap("errorcodepath", new string[] {"/json/error/code"});

			return map;
		}

		///	<summary>
		///	<para>
		///	Sets the required properties needed to access REST based resources on a service using OAuth 2.0 authentication.
		///	</para>
		///	</summary>
			
		public static void SetAuthHeader(DataConnection request, HttpRequest http) {
			// A token is required. Without it the request fails before any HTTP call, with an
			// error that asks for the OAuth access token.
			string token = request.GetProperty("OAuthAccessToken");

			if(!StringUtil.IsNullOrEmpty(token)) { 
			     // The built-in auth is turned off so that only this Bearer header is sent.
			     http.SetAuthScheme("NONE");
				http.SetAuthorization("Bearer " + token); 
			}else{
				throw QueryErrorMessages.CreateError("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
		}
	}

	///	<summary>
	///	<para>
	///	Implements the <c>Messages/Messages</c> (Add Message) command.
	///	</para>
	///	</summary>
	///	
	internal class GmailMessageGetHandler  : HandlerBase, IProfileProvider {
		///	<summary>
		///	<para>
		///	A method used in a custom query engine built on the concept of placeholders.
		///	</para>
		///	</summary>
		///	<param name="sender">
		///	A reference to the calling connection.
		///	</param>
		///	<param name="context">
		///	A reference to an instance of <c>SqlText</c> that contains the query statement and command attributes.
		///	</param>
		///	<param name="args">
		///	A reference to an instance of <c>RequestContext</c> that stores general information about
		///	the current query execution state.
		///	</param>
		public void ExecuteRequest(DataConnection sender, SqlText context, RequestContext args) {

            CacheKey emailraw = ColumnBinder.ResolveTable(sender, context.GetQuery().GetTableName(), true);
            ColumnCollection2 query = ColumnBinder.ResolveColumns(sender, context.GetQuery().GetTableName());

            // Any non-empty hasEmails value makes the body a raw MIME send. Otherwise the
            // conditions are posted as JSON.
            bool hasemails = !StringUtil.IsNullOrEmpty(emailraw.LookupValue("other:hasEmails")); 

			GmailRequestBuilder injsonStr = new GmailRequestBuilder(context.GetQuery(), query);
			injsonStr.SetConfig(context.GetCommandKind());
			injsonStr.SetOutput(emailraw);
			injsonStr.ProcessFilters();

			HttpRequest http = ColumnBinder.CreateHttpRequest(sender);
			GmailRequestHelper.SetAuthHeader(sender, http);
			http.SetErrorPaths(GmailRequestHelper.GetErrorPaths());
			http.SetUrl("https://www.googleapis.com/gmail/v1/" + injsonStr.GetLabel());

            http.SetContentType("application/json; charset=UTF-8");
            http.SetAccept("text/*, image/gif, image/jpeg, *; q=.2, */*; q=.2");

			JsonStream req = new JsonStream(args.GetRequest());
			req.SetResultSink(this);
			req.ProcessValue("/json");

			HttpRequestExecutor r = new HttpRequestExecutor(http, req);
            r.SetPath(injsonStr.BuildBody(hasemails));
			r.SetListener(new HttpErrorHandler());
			r.Post();  

		}

		///	<summary>
		///	<para>
		///	This signature still exists for backward compatibility.
		///	</para>

		public void OnResponse(IItemSource recordset, RequestContext args) {

        }

		///	<summary>
		///	<para>
		///	This method is used to signify if we really should execute this command. 
		///	It's more an optimization hint. 
		///	</para>
		///	</summary>
			
		public bool IsBatchable(RequestContext args) {
			bool result = false;			
			return result;
		}

		/// <summary>
		/// Two rows are committed, the first with the affected-row count and the second with the id
		/// taken from the response row.
		/// </summary>
		public void WriteRowResult(RequestContext2 args) {
			string id_in = args.GetCurrentRow().GetValue("Id");
				
			args.SetValue("@affectedrows", "1");    
			args.CommitRow();

			args.SetValue("id", id_in);  
			args.CommitRow();
		}

	}

	///	<summary>
	///	<para>
	///	Implements the command that lists the columns of a table from the message schema.
	///	</para>
	///	<para>This command expects the following parameters to be set:</para>
	///	<list type="bullet">
	///	<listheader>
	///	<term>Parameter</term>
	///	<description>Description</description>
	///	</listheader>
	///	<item>
	///	<term>TableName</term>
	///	<description>Name of the table for which the columns should be listed.</description>
	///	</item>
	///	</list>
	///	</summary>
	///	
	internal class GmailColumnsHandler  : HandlerBase {
		///	<summary>
		///	<para>
		///	A method used in a custom query engine built on the concept of placeholders.
		///	</para>
		///	</summary>
		///	<param name="sender">
		///	A reference to the calling connection.
		///	</param>
		///	<param name="context">
		///	A reference to an instance of <c>SqlText</c> that contains the query statement and command attributes.
		///	</param>
		///	<param name="args">
		///	A reference to an instance of <c>RequestContext</c> that stores general information about
		///	the current query execution state.
		///	</param>
		///	
		public void ExecuteRequest(DataConnection sender, SqlText context, RequestContext args) {
			string table = args.GetRequest().GetInput("tablename");

			try {
				DataSourceSession query = new DataSourceSession(sender, null);
				TypedList<ColumnSpec2> columns = query.LoadSource(query.ResolveFile("MessagesInternal.rsd"));

				foreach (ColumnSpec2 column in columns) {
					string type = column.GetValue("info:type");

					// Only columns with no type, or with the data or input type, are listed. Input
					// columns are reported as pseudo columns.
					if(type == null || StringUtil.Matches(type, "data") || StringUtil.Matches(type, "input")) {
						args.GetRequest().SetValue("BaseSchemaName", sender.GetSchemaName());  
						args.GetRequest().SetValue("BaseCatalogName", sender.GetCatalogName());
						args.GetRequest().SetValue("TableName", table);
						args.GetRequest().SetValue("ColumnName", column.GetValue("info:name"));
						this.WriteColumn(args.GetRequest(), column);
					}
				}
			} catch(System.Exception) {
			}
		}

		private void WriteColumn(RequestContext2 r, ColumnSpec2 column) {
			r.SetValue("IsKey", column.GetValue("info:iskey"));
			r.SetValue("DataTypeName", column.GetValue("info:datatype"));
			r.SetValue("Description", column.GetValue("info:description"));
			r.SetValue("other:filterable", column.GetValue("info:filterable"));
			r.SetValue("IsReadOnly", column.GetValue("info:isreadonly"));
			r.SetValue("IsPseudoColumn", "" + StringUtil.EqualsIgnoreCase(column.GetValue("info:type"), "input"));
			r.SetValue("other:internalname", column.GetValue("other:internalname"));

			foreach(string a in column.GetNames("other:*")) {
				r.SetValue(a, column.GetValue(a));
			}
			r.CommitRow();
		}


		///	<summary>
		///	<para>
		///	This signature still exists for backward compatibility.
		///	</para>

		public void OnResponse(IItemSource recordset, RequestContext args) {

        }

		///	<summary>
		///	<para>
		///	This method is used to signify if we really should execute this command. 
		///	It's more an optimization hint. 
		///	</para>
		///	</summary>
			
		public bool IsBatchable(RequestContext args) {
			bool result = false;			
			return result;
		}
	}

	///	<summary>
	///	<para>
	///	Implements the <c>Messages/Labels</c> (Query Labels) command. This command generates
	///	reasonable results about each of the labels used to group messages together, sucha s
	///	SENT, Inbox, etc. These results are converted into tables
	///	and views used in the query engine.
	///	</para>
	///	</summary>
	///	
	internal class GmailLabelsHandler  : HandlerBase, IProfileProvider {
		DataConnection http_connection;

		/// <summary>
		/// Label names that clash with fixed table names get a "_Label" suffix, so for example a
		/// label named "Messages" becomes "Messages_Label".
		/// </summary>
		static string[] ReservedNames = new string[] {"Attachments", "Filters", "History", "Labels", "Messages", "Threads", "Users"};

		///	<summary>
		///	<para>
		///	A method used in a custom query engine built on the concept of placeholders.
		///	</para>
		///	</summary>
		///	<param name="sender">
		///	A reference to the calling connection.
		///	</param>
		///	<param name="context">
		///	A reference to an instance of <c>SqlText</c> that contains the query statement and command attributes.
		///	</param>
		///	<param name="args">
		///	A reference to an instance of <c>RequestContext</c> that stores general information about
		///	the current query execution state.
		///	</param>
		public void ExecuteRequest(DataConnection sender, SqlText context, RequestContext args) {
			this.http_connection = sender;

			HttpRequest http = ColumnBinder.CreateHttpRequest(sender);
			GmailRequestHelper.SetAuthHeader(sender, http); 
			http.SetErrorPaths(GmailRequestHelper.GetErrorPaths());

			FilteredPathWriter resp = new FilteredPathWriter(args.GetRequest());
			resp.SetScopeIndex(JsonStream.DefaultStackCapacity);
			resp.SetResultSink(this);

			HeaderCollection m = new HeaderCollection();
			m.Put("/json/nextPageToken", "rows@next");
			resp.SetPathAliases(m);
			resp.ProcessValue("/json/labels");

            string path = "https://www.googleapis.com/gmail/v1/users/me/labels";
			http.SetUrl(path);

			HttpRequestExecutor r = new HttpRequestExecutor(http, resp);
			r.SetListener(new HttpErrorHandler());
			r.Get();

			// A synthetic Messages table with no label id is written after the labels are listed,
			// so it is always the last row.
			this.WriteTableRow(args.GetRequest().GetCurrentRow(), "Messages", null);
			args.GetRequest().CommitRow();
		}

		///	<summary>
		///	<para>
		///	This signature still exists for backward compatibility.
		///	</para>

		public void OnResponse(IItemSource recordset, RequestContext args) {

		}

		///	<summary>
		///	<para>
		///	This method is used to signify if we really should execute this command. 
		///	It's more an optimization hint. 
		///	</para>
		///	</summary>
			
		public bool IsBatchable(RequestContext args) {
			bool result = false;			
			return result;
		}

		///	<summary>
		///	<para>
		///	Helper method to output rows for this data object.	
		///	<para>
		///	</summary>
			
		public void WriteRowResult(RequestContext2 output) {
			ColumnSpec2 row = output.GetCurrentRow();

			string name = row.GetValue("name");

			foreach (string keyword in GmailLabelsHandler.ReservedNames) {
				if(StringUtil.EqualsIgnoreCase(name, keyword)) {
					name += "_Label";
				}
			}

			this.WriteTableRow(row, name, row.GetValue("id"));
			output.CommitRow();
		}

		private void WriteTableRow(ColumnSpec2 row, string name, string id) {
			string type = "VIEW";

			// Messages and SENT are exposed as tables and every other label as a view. This
			// matches the enum only by name, ignoring case.
			if(StringUtil.EqualsIgnoreCase(name, "Messages") || StringUtil.EqualsIgnoreCase(name, "SENT")) {
				type = "TABLE";
			}

			row.SetValue("TableType", type);
			row.SetValue("BaseSchemaName", this.http_connection.GetSchemaName());
			row.SetValue("BaseCatalogName", this.http_connection.GetCatalogName());
			row.SetValue("TableName", name);
			row.SetValue("other:hasEmails", "true");
			row.SetValue("other:labelId", id);
		}
	
	}

	///	<summary>
	///	<para>
	///	Implements the <c>Messages/GoogleAuth</c> (Provides a method to refresh/get the access token and the refresh token) command.
	///	</para>
	///	<para>This command expects the following parameters to be set:</para>
	///	<list type="bullet">
	///	<listheader>
	///	<term>Parameter</term>
	///	<description>Description</description>
	///	</listheader>
	///	<item>
	///	<term>AuthMode</term>
	///	<description>Type of authorization to be performed with data store. APP (Self-implemented OAuth Applications), DESKTOP (Desktop Applications).</description>
	///	</item>
	///	<item>
	///	<term>ClientId, ClientSecret</term>
	///	<description>Client ID and Secret of the app that is accessing the data from Google.</description>
	///	</item>
	///	<item>
	///	<term>CallBackUrl</term>
	///	<description>Specifies the callback url in the auth code request, e.g. <c>urn:ietf:wg:oauth:2.0:oob</c>.</description>
	///	</item>
	///	<item>
	///	<term>AccessToken, RefreshToken</term>
	///	<description>The authorization tokens retrieved through authorization.</description>
	///	</item>
	///	<item>
	///	<term>Verifier</term>
	///	<description>The verifier code returned in the auth code request.</description>
	///	</item>
	///	<item>
	///	<term>AuthToken</term>
	///	<description>The verifier code returned from an OAuth request.</description>
	///	</item>
	///	</list>
	///	</summary>
	internal class GmailAuthHandler  : HandlerBase, IResultAcceptor { 

		protected internal RequestContext2 RowWriter;

		public void ExecuteRequest(DataConnection sender, SqlText context, RequestContext args) {
			this.RowWriter = args.GetRequest();
			ColumnSpec2 settings = RowWriter.CreateRow();
			settings.CopyFrom(RowWriter.GetInputs());
			
			ICommand googleAuth = null;
			string operation = RowWriter.GetInput("Operation");
			// Any other operation value leaves googleAuth null, and it is still passed to
			// ExecuteCommand.
			if (operation.Equals("googleauthGetOAuthAccessToken")) {
				googleAuth = new LoginCommand();
			} else if (operation.Equals("googleauthGetOAuthAuthorizationURL")) {
				googleAuth = new GoogleAuthUrlBuilder();
			}

			GmailConnectionBuilder.Configure(RowWriter, settings);
			OAuthHelper.PrepareSettings(settings);

			try {
				RowWriter.ExecuteCommand(googleAuth, settings, this);
			}
			catch (SinkException ex) {
				// A 401 from the token exchange is replaced with a credentials message, and all
				// other errors are rethrown unchanged.
				if (ex.GetFullMessage().Contains("401 Unauthorized"))
				{
					throw QueryErrorMessages.CreateError("401", "Authorization process failed. Please check for missing or invalid OAuth credentials.");
				}
				throw ex;
			}
		}

		///	<summary>
		///	<para>
		///	This signature still exists for backward compatibility.
		///	</para>
		///	</summary>

		public void OnResponse(IItemSource recordset, RequestContext args) {

		}

		///	<summary>
		///	<para>
		///	This method is used to signify if we really should execute this command. 
		///	It's more an optimization hint. 
		///	</para>
		///	</summary>
		///	
		public bool IsBatchable(RequestContext args) {
			bool result = false;			
			return result;
		}

		///	<summary>
		///	<para>
		///	Used to output the tokens after the authentication operation has been performed.
		///	<para>
		///	</summary>
		///	
		public void Accept(ColumnSpec2 node) {
			OAuthHelper.WriteTokens(node);

			RowWriter.CommitRow();
		}
	}

	///	<summary>
	///	<para>
	///	Implements the command that queries messages, optionally fetching the full details of each message.
	///	</para>
	///	</summary>
	///	
	internal class GmailMessagesHandler  : HandlerBase, IProfileProvider {

		HeaderCollection internalNames = new HeaderCollection();
		HeaderCollection aggregateAliases = new HeaderCollection();
		HeaderCollection mirroredValues = new HeaderCollection();

		IPageWriter pageWriter;
		string nextPageLink;
		bool singleMessage;
		bool fetchFullDetails;

		///	<summary>
		///	<para>
		///	A method used in a custom query engine built on the concept of placeholders.
		///	</para>
		///	</summary>
		///	<param name="sender">
		///	A reference to the calling connection.
		///	</param>
		///	<param name="context">
		///	A reference to an instance of <c>SqlText</c> that contains the query statement and command attributes.
		///	</param>
		///	<param name="args">
		///	A reference to an instance of <c>RequestContext</c> that stores general information about
		///	the current query execution state.
		///	</param>
		public void ExecuteRequest(DataConnection sender, SqlText context, RequestContext args) {
			CacheKey email = ColumnBinder.ResolveTable(sender, context.GetQuery().GetTableName(), true);
			ColumnCollection2 query = ColumnBinder.ResolveColumns(sender, context.GetQuery().GetTableName());

			pageWriter = args.GetPageProvider();
			nextPageLink = args.GetNextRowsLink();

			GmailRequestBuilder req = new GmailRequestBuilder(context.GetQuery(), query);
			req.ApplyTokenOrId(nextPageLink);
			req.SetOutput(email);
			req.SetConfig(context.GetCommandKind());
			req.ProcessFilters();

			singleMessage = req.IsIdOnly();
			// A second detailed fetch per message happens only for label or message tables, when
			// QueryFullDetails is on (it defaults to true), when non-id columns are projected, and
			// when this is not already a single-message request.
			fetchFullDetails = !StringUtil.IsNullOrEmpty(email.LookupValue("other:hasEmails")) && sender.GetBoolProperty("QueryFullDetails", true) && req.NeedsBody() && !singleMessage;
			MapColumns(query, req.GetMatches());

			HttpRequest http = ColumnBinder.CreateHttpRequest(sender);
			GmailRequestHelper.SetAuthHeader(sender, http);
			http.SetErrorPaths(GmailRequestHelper.GetErrorPaths());
			http.SetUrl("https://www.googleapis.com/gmail/v1/" + req.GetLabel());

			FilteredPathWriter resp = new FilteredPathWriter(args.GetRequest());
			resp.SetScopeIndex(JsonStream.DefaultStackCapacity);
			resp.SetResultSink(this);

			string s = StringUtil.FirstNonEmpty(args.GetRequest().GetInput("other:repeatelementxpath"), "/json/messages");
			// A single-message response is one JSON object, so the whole document is treated as
			// the row instead of the messages array.
			if(singleMessage) {
				s = StringUtil.FirstNonEmpty(args.GetRequest().GetInput("other:repeatelementxpathsingle"), "/json");
			}

			resp.SetCurrentKey("/json/nextPageToken");
			resp.SetPagingEnabled(true);
			resp.SetPathAliases(this.aggregateAliases);
			resp.ProcessValue(s);

			HttpRequestExecutor r = new HttpRequestExecutor(http, resp);
			r.SetListener(new HttpErrorHandler());
			r.Get();
		}

		private void MapColumns(ColumnCollection2 query, HeaderCollection matches) {

			ColumnMetadata[] columns = query.GetAllColumns();
			foreach(ColumnMetadata column in columns) {
				string a = column.GetFacetValue("other:internalname");
				string b = column.GetFacetValue("other:aggregate");
				bool c = StringUtil.ToBoolean(column.GetFacetValue("other:mirror"), false);

				if(!StringUtil.IsNullOrEmpty(a)) {
					internalNames.Put(column.GetDisplayName(), a);
				}

				if(!StringUtil.IsNullOrEmpty(b)) {
					this.aggregateAliases.Put(b, column.GetDisplayName());
				}

				// Mirror columns copy the filter value back into every row, because the response
				// may not echo that field.
				if(c) {
					FilterCondition value = (FilterCondition)matches.Get(column.GetDisplayName().ToLower());
					if(value != null) {
						this.mirroredValues.Put(column.GetDisplayName(), value.GetValue());
					}
				}
			}

		}

		///	<summary>
		///	<para>
		///	This signature still exists for backward compatibility.
		///	</para>

		public void OnResponse(IItemSource recordset, RequestContext args) {

		}

		///	<summary>
		///	<para>
		///	This method is used to signify if we really should execute this command. 
		///	It's more an optimization hint. 
		///	</para>
		///	</summary>
			
		public bool IsBatchable(RequestContext args) {
			bool result = false;			
			return result;
		}

		///	<summary>
		///	<para>
		///	Helper method to output rows for this data object.	
		///	<para>
		///	</summary>
			
		public void WriteRowResult(RequestContext2 output) {
			ColumnSpec2 row = output.GetCurrentRow();
			this.ApplyMirroredValues(row);

			int i = 0;
			// The headers array is flattened into columns named after each header, so "Subject"
			// becomes a column. The loop stops at the first missing name.
			while(!StringUtil.IsNullOrEmpty(row.GetValue("payload.headers." + i + ".name"))) {
				row.SetValue(
					row.GetValue("payload.headers." + i + ".name"),
					row.GetValue("payload.headers." + i + ".value"));
				i++;
			}


			TextBuilder body = new TextBuilder();
			TextBuilder attachmentIds = new TextBuilder();

			// Multipart messages, or messages without inline body data, have their text gathered
			// from the parts. Otherwise the single body is decoded directly.
			if(StringUtil.IsNullOrEmpty(row.GetValue("payload.body.data")) || StringUtil.StartsWith(row.GetValue("payload.mimetype"), "multipart/", true)) {
				this.ReadParts(row, body, attachmentIds, "payload.parts.");
				row.SetValue("Content", body.ToString());
				row.SetValue("AttachmentIds", attachmentIds.ToString());

			} else {
				row.SetValue("Content", StringUtil.DecodeBase64(row.GetValue("payload.body.data")));
				row.SetValue("AttachmentIds", row.GetValue("payload.body.attachmentid"));
			}

			this.ApplyInternalNames(row);

			// In full-detail mode the list row is not committed. Instead, an "id=..." page is
			// queued, which re-runs the request by id through ApplyTokenOrId and commits the
			// detailed row.
			if(fetchFullDetails) {
				string metadata = "id=" + row.GetValue("id");
				pageWriter.WritePage(metadata); 
			}
			else {
				output.CommitRow();
			}
		}

		private void ReadParts(ColumnSpec2 row, TextBuilder body, TextBuilder attachmentIds, string key) {

			int i = 0;
			while(!StringUtil.IsNullOrEmpty(row.GetValue(key + i + ".mimeType"))) {
				string mime = StringUtil.DecodeBase64(row.GetValue(key + i + ".body.data"));

				int j = 0;
				while(!StringUtil.IsNullOrEmpty(row.GetValue(key + i + ".headers." + j + ".name"))) {
					row.SetValue(
						row.GetValue(key + i + ".headers." + j + ".name"),
						row.GetValue(key + i + ".headers." + j + ".value"));
					j++;
				}  

				// Part headers are written into the same row, so X-Attachment-Id can carry over
				// from an earlier part, with partid as the fallback.
				string id = StringUtil.FirstNonEmpty(row.GetValue("X-Attachment-Id"), row.GetValue("partid"));

				body.Append(mime);
				if(!StringUtil.IsNullOrEmpty(id)) {
					attachmentIds.Append(attachmentIds.Length() == 0 ? "" : ",").Append(id);
				}

				if(!StringUtil.IsNullOrEmpty(row.GetValue(key + i + ".parts.0.mimeType"))) {
					// Nested parts add their text to the body, but the attachment ids from nested
					// parts are collected into a throwaway builder.
					this.ReadParts(row, body, new TextBuilder(), key + i + ".parts.");
				}
				i++;
			}
		}

		private void ApplyInternalNames(ColumnSpec2 row) {
			AttributeEnumerator properties = StringUtil.GetKeyEnumerator(this.internalNames);
			while(properties.MoveNext()) {
				string alias = (string)properties.GetCurrent();
				string name = (string)this.internalNames.Get(alias);
				row.SetValue(alias, row.GetValue(name));
			}
		}

		private void ApplyMirroredValues(ColumnSpec2 row) {
			AttributeEnumerator properties = StringUtil.GetKeyEnumerator(this.mirroredValues);
			while(properties.MoveNext()) {
				string name = (string)properties.GetCurrent();
				string value = (string)this.mirroredValues.Get(name);
				row.SetValue(name, value);
			}
		}
	}

	///	<summary>
	///	<para>
	///	Implements the <c>Messages/SendMessage</c> (Send Message) command.
	///	</para>
	///	<para>This command expects the following parameters to be set:</para>
	///	<list type="bullet">
	///	<listheader>
	///	<term>Parameter</term>
	///	<description>Description</description>
	///	</listheader>
	///	<item>
	///	<term>Subject</term>
	///	<description>Subject of e-mail.</description>
	///	</item>
	///	<item>
	///	<term>To, From, CC, BCC</term>
	///	<description>Email addresses of receipients.</description>
	///	</item>
	///	<item>
	///	<term>Content</term>
	///	<description>Message you wish to send.</description>
	///	</item>
	///	<item>
	///	<term>AttachmentPath</term>
	///	<description>The path to the file to be attached to the message.</description>
	///	</item>
	///	</list>
	///	</summary>
	internal class GmailSendHandler  : HandlerBase {
		///	<summary>
		///	<para>
		///	A method used in a custom query engine built on the concept of placeholders.
		///	</para>
		///	</summary>
		///	<param name="sender">
		///	A reference to the calling connection.
		///	</param>
		///	<param name="context">
		///	A reference to an instance of <c>SqlText</c> that contains the query statement and command attributes.
		///	</param>
		///	<param name="args">
		///	A reference to an instance of <c>RequestContext</c> that stores general information about
		///	the current query execution state.
		///	</param>
		public void ExecuteRequest(DataConnection sender, SqlText context, RequestContext args)
		{
			RequestContext2 row = args.GetRequest();

			string subject = row.GetInput("Subject");
			string text = row.GetInput("to");
			string from = row.GetInput("from");
			string cc = row.GetInput("cc");
			string bcc = row.GetInput("bcc");
			string content = row.GetInput("content");

			string path = row.GetInput("AttachmentPath");
			Diagnostics2 plugin = sender.GetDiagnostics();
			ResultReader files = null;
			try {
				// Listing failures are ignored. If nothing is found, the raw path is attached as
				// given, which still allows wildcards to be expanded in BuildMimeMessage.
				files = plugin.ListFiles(new QueryField(path));
			} catch(System.Exception) {

			}

			TypedList<string> attachments = new TypedList<string>();
			if(files != null && files.GetRowCount() != 0) {
				while(files.Read()) {
					attachments.Add(files.GetString(0));
				}
			} else {
				attachments.Add(path);
			}

			string res = GmailRequestBuilder.BuildMimeMessage(text, from, subject, content ,attachments, cc, bcc);

			HttpRequest http = ColumnBinder.CreateHttpRequest(sender);
			GmailRequestHelper.SetAuthHeader(sender, http);
			http.SetErrorPaths(GmailRequestHelper.GetErrorPaths());
			http.SetUrl("https://www.googleapis.com/gmail/v1/users/me/messages/send");

            http.SetContentType("application/json; charset=UTF-8");
            http.SetAccept("text/*, image/gif, image/jpeg, *; q=.2, */*; q=.2");

			JsonStream req = new JsonStream(args.GetRequest());
			req.ProcessValue("/json");

			HttpRequestExecutor r = new HttpRequestExecutor(http, req);
            r.SetPath(GmailRequestBuilder.WrapRawMessage(StringUtil.EncodeBase64(res)));
			r.SetListener(new HttpErrorHandler());
			r.Post();                
		}

		///	<summary>
		///	<para>
		///	This signature still exists for backward compatibility.
		///	</para>

		public void OnResponse(IItemSource recordset, RequestContext args) {

		}

		///	<summary>
		///	<para>
		///	This method is used to signify if we really should execute this command. 
		///	It's more an optimization hint. 
		///	</para>
		///	</summary>
			
		public bool IsBatchable(RequestContext args) {
			bool result = false;			
			return result;
		}

	}

	///	<summary>
	///	<para>
	///	Implements the <c>Messages/Users</c> (Query User) command. Returns the active user's resource names.
	///	</para>
	///	</summary>
	///	
	internal class GmailProfileHandler  : HandlerBase {
		///	<summary>
		///	<para>
		///	A method used in a custom query engine built on the concept of placeholders.
		///	</para>
		///	</summary>
		///	<param name="sender">
		///	A reference to the calling connection.
		///	</param>
		///	<param name="context">
		///	A reference to an instance of <c>SqlText</c> that contains the query statement and command attributes.
		///	</param>
		///	<param name="args">
		///	A reference to an instance of <c>RequestContext</c> that stores general information about
		///	the current query execution state.
		///	</param>
		///	
		public void ExecuteRequest(DataConnection sender, SqlText context, RequestContext args) {
            
			HttpRequest http = ColumnBinder.CreateHttpRequest(sender);
			http.SetUrl("https://www.googleapis.com/gmail/v1/users/me/profile");
			GmailRequestHelper.SetAuthHeader(sender, http);  

			HttpRequestHandler2 query = new HttpRequestHandler2(http);
			query.Get();

		}

		///	<summary>
		///	<para>
		///	This signature still exists for backward compatibility.
		///	</para>

		public void OnResponse(IItemSource recordset, RequestContext args) {

		}

		///	<summary>
		///	<para>
		///	This method is used to signify if we really should execute this command. 
		///	It's more an optimization hint. 
		///	</para>
		///	</summary>
			
		public bool IsBatchable(RequestContext args) {
			bool result = false;			
			return result;
		}
	}
}
