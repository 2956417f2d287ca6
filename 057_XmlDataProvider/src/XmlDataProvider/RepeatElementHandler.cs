/*
 * Turns element start and end events into rows that each hold one path string, depending on two
 * flags set by ApplyOptions. Reset rebuilds the repeat state that every emitted row carries. An
 * exception thrown while handling a start or end event is stored rather than rethrown. Once one is
 * stored, later write events do nothing.
 */
using System;

namespace XmlDataProvider
{
    class RepeatElementHandler : AggregateMode
    {
        /// <summary>
        /// Both flags start false and are only ever set to true, by ApplyOptions; Reset leaves them
        /// unchanged.
        /// </summary>
        private bool treatObjectsAsRepeat = false, treatArraysAsRepeat = false;
        private SeenSet repeatState = new SeenSet();
        protected internal SeenSet sharedOptions = new SeenSet();

        public RepeatElementHandler(IExecutionContext context) : base(context)
        {
        }

        public override void Reset(ItemList2<string> items)
        {
            base.Reset(items);
            this.v.Clear();
            this.repeatState = new SeenSet();
            this.repeatState.G("repeatelement", 0);
        }

        public void ApplyOptions(string options)
        {
            // A null option string leaves both flags as they were.
            if (options != null)
            {
                // The options are upper-cased first, so "objects" and "OBJECTS" both match; any
                // token other than OBJECTS or ARRAYS is ignored.
                string[] strArrays = StringHelper.gF(options.ToUpper(), ",");
                string[] strArrays1 = strArrays;
                for (int i = 0; i < (int)strArrays1.Length; i++)
                {
                    string str = strArrays1[i];
                    if (str.Equals("OBJECTS"))
                    {
                        this.treatObjectsAsRepeat = true;
                    }
                    else if (str.Equals("ARRAYS"))
                    {
                        this.treatArraysAsRepeat = true;
                    }
                }
            }
        }

        /// <summary>
        /// Document end produces no row here.
        /// </summary>
        public override void OnDocumentEnd(string value)
        {
        }

        public override void WriteStartElement(string prefix, string localName, string ns, bool isEmpty)
        {
            if (this.k == null)
            {
                try
                {
                    // The base handler runs before the checks below.
                    base.WriteStartElement(prefix, localName, ns, isEmpty);
                    if (this.dth.c(this.dth.T() - 1) > 0)
                    {
                        string str = this.G.ToString();
                        // With ARRAYS set, a row is emitted even when h lacks this key.
                        if (this.h.ContainsKey(str) || this.treatArraysAsRepeat)
                        {
                            this.EmitRepeatRow(str);
                        }
                    }
                    else if (this.treatObjectsAsRepeat && this.dtt.Length > 0)
                    {
                        this.EmitRepeatRow(this.dtt);
                    }
                }
                catch (Exception ex)
                {
                    this.k = ex;
                }
            }
        }

        public override void WriteEndElement(string prefix, string localName, string ns, bool isEmpty)
        {
            if (this.k == null)
            {
                try
                {
                    if (this.treatObjectsAsRepeat && this.dth.T() == 1 && this.dtt.Length == 0)
                    {
                        this.EmitRepeatRow("/");
                    }
                }
                catch (Exception ex)
                {
                    this.k = ex;
                }
                // This sits outside the try, so base end handling still runs for this event even
                // if emitting the "/" row just failed.
                base.WriteEndElement(prefix, localName, ns, isEmpty);
            }
        }

        /// <summary>
        /// Text content is discarded.
        /// </summary>
        protected internal override void OnText(string text)
        {
        }

        /// <summary>
        /// Wraps the path in a one-item list and attaches the repeat state to the row. If dts is
        /// set, dtq is passed to it; otherwise CJ is called on dtq directly.
        /// </summary>
        private void EmitRepeatRow(string path)
        {
            ItemList values = new ItemList();
            values.Add(path);
            IRequestParameters row = this.dtq.Co();
            row.CQ(true);
            row.Cl(values);
            row.Cp(this.repeatState);
            if (this.dts != null)
            {
                this.dts.Jk(this.dtq);
            }
            else
            {
                this.dtq.CJ();
            }
        }
    }
}
