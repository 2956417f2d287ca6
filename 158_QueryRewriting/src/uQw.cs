/*
 * Describes a time-span slicing restriction with its duration, restriction name, unit, slicer
 * table and schema items. ConnectSlices files each incoming slice under the left or right side by
 * matching a name, then links every left slice with every right slice. The getters expose the
 * stored state, and ToString prints a one-line summary.
 */
using System;

namespace QueryRewriting
{
    internal partial class SlicingRestriction : IndexDescriptor
    {
        /// <summary>
        /// Any slicing type other than TimeSpan throws.
        /// </summary>
        protected override void CheckSlicingType(IndexDescriptor.fd a) 
        {
            if (a != IndexDescriptor.fd.TimeSpan) 
            {
                throw new System.Exception("Slicing type should be Restriction.TimeSpan.");
            }
        }

        internal void ConnectSlices(scl a, bool b) 
        {
            // Left slices match on the restriction name and right slices on the unit, both through
            // IdentifierUtils.C against the slice's i().ba(). An unmatched slice is not stored,
            // but the linking below still runs.
            if (b && IdentifierUtils.C(this.GetRestrictionName(), ((scH<ITableRow>)a).i().ba())) 
            {
                leftSlices.Add(a);
            }
            if (!b && IdentifierUtils.C(GetUnit(), ((scH<ITableRow>)a).i().ba())) 
            {
                this.rightSlices.Add(a);
            }
            // Every call relinks all current pairs, including ones linked on earlier calls. With 2
            // left and 3 right slices, one call makes 6 passes, each calling r and u on both
            // slices of the pair.
            using (Enumerator2<scl> d = leftSlices.M()) 
            {
                while (d.MoveNext()) 
                {
                    scl h = d.Current;
                    using (Enumerator2<scl> l = this.rightSlices.M()) 
                    {
                        while (l.MoveNext()) 
                        {
                            scl q = l.Current;
                            h.r(h);
                            h.u(q);
                            q.r(h);
                            q.u(q);
                        }
                    }
                }
            }
        }

        internal void SetSlicer(TableRef a) 
        {
            this.slicer = a;
        }

        internal TableRef GetSlicer() 
        {
            TableRef a = this.slicer;
            return a;
        }

        internal bool IsLeftEmpty() 
        {
            bool a = !leftSlices.D();
            return a;
        }

        internal bool IsRightEmpty() 
        {
            bool a = !this.rightSlices.D();
            return a;
        }

        internal DateTimeParameterValue GetLeftNode() 
        {
            DateTimeParameterValue a = this.leftNode;
            return a;
        }

        internal DateTimeParameterValue GetRightNode() 
        {
            DateTimeParameterValue a = rightNode;
            return a;
        }

        internal void AddItem(SchemaNode a) 
        {
            items.Add(a);
        }

        internal bool ContainsItem(SchemaNode a) 
        {
            bool b = items.Contains(a);
            return b;
        }

        public long GetDurationSeconds() 
        {
            long a = durationSeconds;
            return a;
        }

        public string GetRestrictionName() 
        {
            string a = restrictionName;
            return a;
        }

        public string GetUnit() 
        {
            string a = unit;
            return a;
        }

        public override string ToString() 
        {
            string a;
            // For example, durationSeconds 3600, restrictionName r and unit u give
            // <SlicingMode:TimeSpan(3600 s, r/u)>.
            a = string.Concat(new[] { "<SlicingMode:", "" + IndexDescriptor.fd.TimeSpan, "(", "" + durationSeconds, " s, ", "" + restrictionName, "/", "" + unit, ")>" });
            return a;
        }
    }

    internal partial class SlicingRestrictionRows : IndexDescriptor
    {
        /// <summary>
        /// Returns the field r itself, not a copy, so changes made to the array show in this
        /// object.
        /// </summary>
        internal string[][] GetRows() 
        {
            string[][] a = r;
            return a;
        }
    }
}
