/*
 * Works out table dependencies for a SELECT. fv records the statement's table before base
 * processing. yJ then asks L whether the table's reference column needs a dependency for the given
 * name. If so, it builds a QeN.eF and lets b attach a WHERE clause on UserId or GroupId.
 * dependencyAdded is set after the first dependency, which disables L's reflectvalue path on later
 * calls.
 */
using System;

namespace belmelia
{
    internal class AHl : QeN
    {
        public AHl(SA connection, rY context) : base(connection, context)
        {
            f = true;

            this.connection = connection;
        }

        public override We fv(SJ statement, vQO options, int index)
        {
            // yJ returns an empty list until this has set table.
            table = statement.UU().h().i();

            We result = base.fv(statement, options, index);

            return result;
        }

        public override HBv<QeN.eF> yJ(string name)
        {
            HBv<QeN.eF> dependencies = new HBv<QeN.eF>();

            if (table != null)
            {
                vvU reference = AUc.k(connection, table.Y());
                if (L(reference, table, name))
                {
                    QeN.eF dependency = new QeN.eF(reference.w(), rH.Ao(reference.Z(), '.')[0], "Id");
                    b(dependency);
                    dependencies.Add(dependency);
                    dependencyAdded = true;
                }
            }

            return dependencies;
        }

        private bool L(vvU reference, Hzl selectTable, string name)
        {
            if (connection == null || reference == null)
                return false;

            // Names listed in T skip the later checks and return this result, except that Events
            // with an id entry in dox gives false. Other names need reflectvalue set with no
            // dependency added yet, plus either a non-zero selectTable.L count for the reference
            // or the alwaysrequesttabledependencies property.
            bool result = selectTable.PS() == null || !dox.ContainsKey((object)reference.w().ToLower());

            for (int index = 0; index < T.Length; ++index)
            {
                if (rH.Dm(name, T[index]))
                {
                    if (rH.Dm(name, "Events") && dox.ContainsKey((object)"id"))
                    {
                        result = false;
                    }

                    return result;
                }
            }

            bool reflect = !dependencyAdded && rH.DF(reference.dE("other:reflectvalue"), false);
            bool hasColumns = selectTable.L(reference.w(), reference.vU()).r() != 0;
            bool always = rH.DF(connection.aI("alwaysrequesttabledependencies"), false);

            return reference == null || !reflect || (!hasColumns && !always) ? false : result;
        }

        /// <summary>
        /// Uses the first of UserId and GroupId that appears in dox or as a connection property,
        /// preferring the connection value. Single quotes are doubled, so ab'c gives WHERE
        /// UserId='ab''c'. A null value gives WHERE UserId='' because concatenation treats null as
        /// empty.
        /// </summary>
        public void b(QeN.eF dependency)
        {
            string[] columns = new string[] { "UserId", "GroupId" };

            foreach (string column in columns)
            {
                if (dox.ContainsKey((object)column.ToLower()) || !rH.Le(connection.aI(column)))
                {
                    string value = rH.Le(connection.aI(column)) ? ez.sB(table.PS(), column) : connection.aI(column);
                    string quoted = value == null ? null : value.Replace("'", "''");

                    dependency.A = "WHERE " + column + "='" + quoted + "'";

                    break;
                }
            }
        }

        private static string[] T = new string[] { "Events", "EventAttachments", "MessageAttachments", "GroupMembers" };

        private Hzl table = null;
        private SA connection = null;
        private bool dependencyAdded = false;
    }
}
