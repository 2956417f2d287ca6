/*
 * Holds the settings of one column or parameter as public, mutable fields whose starting values
 * are set by the constructor; TypedParameter reads its Index and Version.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DataProvider
{
    internal sealed class ColumnSpec2
    {
        public string Title;
        public short Kind;
        public int Length;
        public string DefaultValue;
        public string Description;
        public string Format;
        public short Precision;
        public short Scale;

        public short Width;
        public short? MinValue;
        public short Position;
        public short? Offset;
        public string Alias;
        public short? MaxValue;
        public short? Step;
        public short Index;
        public short? Version;
        public int? Size;
        public short? Order;
        /// <summary>
        /// A few defaults differ from the type defaults: Title is empty rather than null, Precision
        /// is 1, Width is 2, and Offset holds 0, while the other nullable shorts and Size start
        /// with no value.
        /// </summary>
        public ColumnSpec2()
        {
            this.Title=string.Empty;
            this.Kind=0;
            this.Length=0;
            this.DefaultValue=null;
            this.Description=null;
            this.Format=null;
            this.Precision=1;
            this.Scale=0;
            this.Width=2;

            this.MinValue=new Nullable<short>();
            this.Position=0;
            this.Offset=new Nullable<short>(0);
            this.Alias=null;
            this.MaxValue=new Nullable<short>();
            this.Step=new Nullable<short>();
            this.Index=0;
            this.Version=new Nullable<short>();
            this.Size=new Nullable<int>();
            this.Order=new Nullable<short>();

        }
    }
}
