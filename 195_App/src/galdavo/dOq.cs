/*
 * Drops the table named by a parsed statement. When q is set, it resolves the name into bucket,
 * scope and collection and drops the narrowest part present; otherwise it deletes the bucket of
 * that name.
 */
namespace galdavo
{
	internal class dOq : dOu, SP
	{
		internal bool deleteCollectionsWithBucket = false;

		public string mq()
		{
			string text = "";
			return text;
		}

		public void rs(ISW isw)
		{
			base.X(isw);
			base.P("DropTable", VE.D);
			brl statement = (brl)isw.Wa("query");
			bqa table = statement.M();
			bool flag = table == null;
			if (flag)
			{
				return;
			}
			flag = q;
			if (flag)
			{
				deleteCollectionsWithBucket = xF.NV(dco.WG("DeleteCollectionsWithBucket"), false);
				DropKeyspace(table.w());
				return;
			}
			dco.lr("name", table.w());
			isw.xt(new dEq(), dco);
		}

		private void DropKeyspace(string table)
		{
			dOn names = new dOn(base.u, this.s.vs());
			names.f(dck, table);
			string bucket = names.Vr(table);
			string scope = names.VV(table);
			string collection = names.Vd(table);
			// With no collection the whole bucket goes. Unless DeleteCollectionsWithBucket is
			// true, any row in system:keyspaces for that bucket blocks the drop with an error.
			bool flag = !xF.xu(collection);
			if (!flag)
			{
				flag = deleteCollectionsWithBucket;
				if (!flag)
				{
					string value = "SELECT * FROM system:keyspaces WHERE `bucket` = " + xF.xN(bucket, true);
					dco.lr("mode", "data");
					dco.lr("query", value);
					dco.lr("CouchbaseService", "N1QL");
					dcq.Y(dco);
					dJu[] array = dck.xp(new dEW(), dco);
					flag = array.Length > 0;
					if (flag)
					{
						throw new Fm("Couchbase", "Cannot delete this table because its bucket contains non-default collections");
					}
				}
				dco.lr("name", bucket);
				dck.xt(new dEq(), dco);
				return;
			}
			dco.lr("bucket", bucket);
			dco.lr("scope", scope);
			dco.lr("name", collection);
			dck.xt(new dEr(), dco);
		}
	}
}
