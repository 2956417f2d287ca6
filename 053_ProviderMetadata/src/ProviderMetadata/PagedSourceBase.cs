/*
 * Runs a paged read. Initialize2 applies InitializeSettings and then ExecuteRequest, which builds
 * the request in BuildPagedQuery and runs ApplyOperation only while hasMorePages is true.
 * BuildPagedQuery derives pageToken from rows@next and passes the page size and token to the
 * Translator. It then lets the subclass's PrepareRequest adjust the request and copies per-field
 * attributes and mirrored filter values into Settings and Properties. ProcessRow counts rows,
 * keeps the first row's attributes and runs the row hooks. IteratorPagedSourceBase reuses
 * BuildPagedQuery.
 */
namespace ProviderMetadata {
	internal abstract class PagedSourceBase : CoreCommand, IRecordOperation, IOperationSink, IMetadataSource {
		protected internal string nextRowsKey;
		protected internal DataProvider pageProvider;
		protected internal int pageSize;
		protected internal int pageLimit;
		protected internal ElementMap rowAttributes = null;
		protected internal ElementMap columnAttributes = new ElementMap();
		protected internal int rowCount = 0;
		protected internal bool usePaging = false;
		protected internal bool hasMorePages = true;
		protected internal string pageToken;

		public virtual void Initialize2(ExecutionContext connProps) {
			InitializeSettings(connProps);
			ExecuteRequest();
		}

		public virtual void InitializeSettings(ExecutionContext connProps) {
			Initialize(connProps);
			this.Path = "/";
			this.HttpMethod = "get";
			nextRowsKey = Properties.ar("rows@next");
			pageProvider = (DataProvider) connProps.aT("PageProvider");

			// pageSize and pageLimit start equal, both from the PageSize property with 500 passed
			// to hC.
			pageSize = pageLimit = StringHelper.hC(Properties.ar("PageSize"), 500);
			// Paging needs both a PagingProvider and CanUsePaging returning true, and the base
			// CanUsePaging always returns true.
			usePaging = pageProvider is PagingProvider && CanUsePaging();
		}

		public virtual void ExecuteRequest() {
			BuildPagedQuery();
			if (hasMorePages) {
				ApplyOperation(Registry, Properties, this, this.Settings);
			}
		}

		protected internal virtual void BuildPagedQuery() {
			if (usePaging) {
			    if (StringHelper.Tm(nextRowsKey)) {
					((PagingProvider) pageProvider).t(pageLimit);
					((PagingProvider) pageProvider).K(StringHelper.hC(pageToken, 0));
					pageProvider.TL("foo");
					// With paging on and StringHelper.Tm holding for rows@next, only the provider
					// is configured and hasMorePages becomes false. ExecuteRequest then skips
					// ApplyOperation, and the rest of this method does not run.
					this.hasMorePages = false;
					return;
			    } else {
					var offsets = new int[1];
					// Otherwise pageToken is computed from PagingProvider.HL applied to rows@next.
					pageToken = StringHelper.AZ(PagingProvider.HL(nextRowsKey, offsets));
				}
			} else {
				// Without paging, pageToken comes from StringHelper.hS with rows@next, then the
				// previous pageToken, then "0" as arguments.
				pageToken = StringHelper.hS(nextRowsKey, StringHelper.hS(pageToken, "0"));
			}

            if (Translator != null) {
                Translator.dG(pageSize);
                Translator.dt(pageToken);
                Translator.P();
            }
			// PrepareRequest runs after the Translator has the token and before the field loop, so
			// a Path it sets becomes both the prefix below and the path placed in Settings.
			PrepareRequest();

			// For example, Path "/" with other:aggregate "items" gives "/items".
			string prepender = StringHelper.Tm(this.Path) ? "" : this.Path;
			for (var i = 0; i < Fields.B(); i++) {
				var fileMeta = Fields.R(i);
				if (!StringHelper.Tm(fileMeta.uL("other:aggregate"))) {
					string combined = prepender + fileMeta.uL("other:aggregate");
					this.Settings.A(fileMeta.R(), combined);
				}
				var dataType = fileMeta.uL("other:delimitedxpath");
				if (!StringHelper.Tm(dataType)) {
					this.Settings.t(fileMeta.R(), dataType);
				}
				OnColumnSchema(fileMeta);
			}

			if (Translator != null) {
				EntryEnumerator it = Translator.W().V();
				while (it.Ja()) {
					FieldMapping metadata = Translator.W().h((string) it.JD());
					if (metadata.GetField() != null) {
						// For fields whose other:mirror attribute passes hV, the Translator's
						// value is copied into Properties under the lowercase field name.
						if (StringHelper.hV(metadata.GetField().uL("other:mirror"), false)) {
							Properties.Gv(metadata.GetField().R().ToLower(), metadata.GetValue());
                        }
                    }
			    }
            }

			// Both properties are set on every call that gets this far, with transform:tableName
			// holding the current TableName.
			Properties.Gv("usetransformsink", "true");
			Properties.Gv("transform:tableName", TableName);

			this.Settings.BX(base.ObjectId);
			this.Settings.h(this.Path);
			this.Settings.C(this.HttpMethod);
		}

		public virtual void OnColumnSchema(ResultColumn fileMeta) {
		}

		public virtual bool CanUsePaging() {
			bool supported = true;
			return supported;
		}

		public virtual void OnPageStart() {
		}

		public virtual void OnRowBegin(OperationContext doc) {
		}


		public virtual void OnRowReady(OperationContext doc) {
		}

		public virtual void HandleRow(OperationContext doc) {
			Request.Jo();
		}

		public virtual void ProcessRow(OperationContext doc) {
			rowCount++;
			// rowAttributes is taken from the first row only and kept for later rows.
			if (rowAttributes == null) {
				rowAttributes = (ElementMap) doc.Jk();
			}

			// Hooks run as OnRowReady, OnRowBegin, then HandleRow, whose base version calls
			// Request.Jo().
			OnRowReady(doc);
			this.OnRowBegin(doc);
			HandleRow(doc);
		}

		public string GetDefaultValue() {
			string currentTableName = null;
			return currentTableName;
		}

		public abstract void PrepareRequest();
	}
}
