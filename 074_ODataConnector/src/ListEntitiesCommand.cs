/*
 * Lists entity sets and singletons. `ListEntities` hands either `ListEntityNamesCommand` or, when
 * `UseEntityKind` is set, `DescribeEntityCommand` to `px.nA` with this instance as the third
 * argument. It then walks `Entries` and writes name, href and kind for each entry whose kind is
 * "EntitySet" or "Singleton". `UseEntityKind` also decides which field holds the kind and whether
 * href is built from the url parameter. `DelegatingProvider` returns its translator's results
 * unchanged.
 */
using System;

namespace ODataConnector{ 
	internal class ListEntitiesCommand:ODataQueryBuilder, IAction, IConfigurable{
		//Intermediary to decide whether we should return tables or exposed columns
		protected internal bool UseEntityKind=false;
		/// <summary>
		/// `AddRecord` appends to this list, and `ListEntities` reads it after `px.nA` returns.
		/// </summary>
		protected internal ObjectList Entries = new ObjectList();
		public ListEntitiesCommand () {
		}

		public void Execute(ActionContext px)
		{
			Initialize(px);
			this.ListEntities(px);
		}

		public void ListEntities(ActionContext px)
		{
			IAction disco = new ListEntityNamesCommand();
			if (UseEntityKind) {
				disco = new DescribeEntityCommand();
			}
			px.nA(disco, QueryParams, this);

			String qurl = QueryParams.WZ("url");
			
			// The slash lets the entity set name be appended as a path segment: url "svc" with
			// entityset "Products" gives href "svc/Products".
			if(!qurl.EndsWith("/"))
			{
				qurl += "/";
			}

			for(int pb=0;pb<Entries.m();pb++)
			{
				ConnectionInfo ca = (ConnectionInfo)Entries.o(pb);
				// With `UseEntityKind` the kind comes from "entitykind"; otherwise it comes from
				// "kind".
				String d = (UseEntityKind) ? ca.WZ("entitykind") : ca.WZ("kind");

				// The comparison is case-sensitive, and entries with any other kind are skipped
				// without output.
				if(!PayloadUtil.IB(d) && (d.Equals("EntitySet")||d.Equals("Singleton")))
				{
					if (UseEntityKind) {
						// Here href is built from the url parameter, while the other branch uses
						// the entry's own "href" value.
						WriteItem(ca.WZ("entityset"), qurl + ca.WZ("entityset"), d);
					} else {
						WriteItem(ca.WZ("name"), ca.WZ("href"), d);
					}
				} 
			}
		}

		public string Describe(){
			DescriptionBuilder lh=new DescriptionBuilder();
            lh.gL("<rsb:info                     desc='Lists the entities in OData.'>");
            lh.gL("<input name='*'               desc='There may be several inputs.' />");
            lh.gL("<output name='name'     desc='The name of the item.' />");
            lh.gL("<output name='href'     desc='The URL to the item.' />");
            lh.gL("<output name='kind'     desc='The kind of item.' />");
			lh.gL("</rsb:info>");

			return lh.ToString();
		}

		/// <summary>
		/// Each item is written as three `Engine.ML` calls followed by one `Engine.Tg` call, in
		/// that order.
		/// </summary>
		private void WriteItem(String name, String href, String kind)
		{
			Engine.ML("name", name);
			Engine.ML("href", href);
			Engine.ML("kind", kind);
			
			Engine.Tg();
		}

		public void AddRecord(ConnectionInfo l) {
			Entries.Add(l);
		}
	}

	internal class DelegatingProvider:ProviderBase{
		/// <summary>
		/// Each provider owns one translator, which both overrides use.
		/// </summary>
		private ODataQueryTranslator translator = new ODataQueryTranslator();
		public override ItemList2<String> GetNames() {
			ItemList2<String> b = translator.GetSupportedOptions();
			return b;
		}
		public override String Resolve(String a, QueryContext d) {
			String b = translator.GetQueryOption(a,d);
			return b;
		}
	}
}
