/*
 * Adjusts query planning for Microsoft Graph tables by overriding QpA hooks. KT installs an AHK as
 * dxj before the base setup runs. Ng sets U and b before delegating. Nd excludes HYp columns named
 * count, and NQ returns false for EventInstances. Nv accepts a WHERE comparison only when
 * per-column operator metadata from AHB allows it, and reports the rest through u with
 * NOT_IMPLEMENTED. TU returns vpJ(SIZE, 1) for a fixed set of table and column pairs.
 */
using System;

namespace belmelia
{
    internal class AHx : QpA
    {
        protected internal override HvH Ng(Hzl table)
        {
            this.U = true;

            this.b = "none";
            selectTable = table;

            HvH result = base.Ng(table);

            return result;
        }

        protected internal override bool Nd(HYY column)
        {
            bool result = true;

            if (column is HYp && rH.Dm(column.c(), "count"))
            {
                result = false;
            }
            else
            {
                result = base.Nd(column);
            }

            return result;
        }

        protected internal override bool NQ(HzO statement)
        {
            if (rH.Dm(dxf.M(), "EventInstances"))
            {
                return false;
            }
            else
            {
                return base.NQ(statement);
            }
        }

        protected internal override void KT()
        {
            // dxj is assigned first, so whatever base.KT() does with dxj works on the new AHK.
            dxj = new AHK();
            base.KT();
        }

        protected internal override bool Nv(HYF expression)
        {
            if (expression is Hpl)
            {
                Hpl logical = (Hpl)expression;

                // Both sides are evaluated before combining, so a rejected left side still lets
                // the right side report its own rejections. Logical nodes return here without
                // calling base.Nv.
                bool left = Nv(logical.s());
                bool right = Nv(logical.q());

                return left && right;
            }
            else if (expression is HpJ)
            {
                HpJ comparison = (HpJ)expression;
                HFF first = comparison.h();

                // IN is rejected at once, and u receives the comparison's o() operand rather than
                // the whole comparison.
                if (first == HFF.IN)
                {
                    u(comparison.o(), vQH.NOT_IMPLEMENTED);
                    return false;
                }

                string value = "";
                string column = "";
                HFF operation = comparison.h();

                // Column and value come from either operand order. A column compared with an HGA
                // is rejected. Any other shape leaves both as empty strings.
                if (comparison.q() is HYY && comparison.o() is vUM)
                {
                    value = ((vUM)(comparison.o())).PE().F(null);
                    column = ((HYY)(comparison.q())).c();
                }
                else if (comparison.o() is HYY && comparison.q() is vUM)
                {
                    value = ((vUM)(comparison.q())).PE().F(null);
                    column = ((HYY)(comparison.o())).c();
                }
                else if (comparison.q() is HYY && comparison.o() is HGA)
                {
                    u(comparison, vQH.NOT_IMPLEMENTED);
                    return false;
                }

                // The metadata key is the table name, a dot and the lowercased column; with no
                // entry, the comparison goes straight to base.Nv.
                AHr info = AHB.F().b(dxf.M() + "." + column.ToLower());

                if (info != null && column != null)
                {
                    switch (operation)
                    {
                        // Equality, inequality and greater-than need ez.sw to pass for the
                        // column's operator list. IS_NULL also needs a null value. LIKE needs a
                        // null value or one ending in %, so abc% passes and %abc is rejected. Once
                        // metadata exists, any other operator is rejected.
                        case HFF.EQUALS:
                        case HFF.NOT_EQUALS:
                        case HFF.GREATER_THAN:
                            if (!ez.sw(info.m, operation))
                            {
                                u(comparison, vQH.NOT_IMPLEMENTED);
                                return false;
                            }
                            break;
                        case HFF.IS_NULL:
                            if (!(value == null && ez.sw(info.m, operation)))
                            {
                                u(comparison, vQH.NOT_IMPLEMENTED);
                                return false;
                            }
                            break;
                        case HFF.LIKE:
                            if (!((value == null || value.EndsWith("%")) && ez.sw(info.m, operation)))
                            {
                                u(comparison, vQH.NOT_IMPLEMENTED);
                                return false;
                            }
                            break;
                        default:
                            u(comparison, vQH.NOT_IMPLEMENTED);
                            return false;
                    }
                }
            }

            // Comparisons accepted above must still pass base.Nv.
            return base.Nv(expression);
        }

        /// <summary>
        /// Each listed pair, such as events with calendarId or mailfolders with parentfolderid,
        /// gets vpJ(SIZE, 1); every other pair is left to base.TU.
        /// </summary>
        protected internal override object TU(HpJ comparison, HzG table, string column)
        {
            string name = table.M();

            if (rH.Dm("events", name) && rH.Dm(column, "calendarId"))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("calendars", name) && rH.Ct(
                new string[]
                {
                    "calendarGroupId", "userId"
                }, column, true))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("messages", name) && rH.Ct(
                new string[]
                {
                    "parentFolderId", "userId", "Id"
                }, column, true))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("messageattachments", name) && rH.Dm(column, "messageId"))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("eventattachments", name) && rH.Dm(column, "eventId"))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("calendarview", name) && rH.Dm(column, "calendarid"))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("extendedproperties", name) && rH.Dm(column, "id"))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Ct(
                new string[]
                {
                    "calendargroups", "contacts"
                }, name, true) && rH.Dm(column, "userId"))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("groupmembers", name) && rH.Dm(column, "groupId"))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else if (rH.Dm("mailfolders", name) && rH.Ct(
                new string[]
                {
                    "id", "parentfolderid", "userid"
                }, column, true))
            {
                return new vpJ(vpJ.lm.SIZE, 1);
            }
            else
            {
                return base.TU(comparison, table, column);
            }
        }

        private Hzl selectTable = null;
    }
}
