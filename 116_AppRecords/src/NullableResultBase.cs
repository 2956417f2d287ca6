/*
 * Provides an abstract result node whose CreateEmpty returns null instead of a KeyInfo object.
 */
using System.Data.Common;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Windows.Forms;

namespace App.Records
{
    internal abstract class NullableResultBase : ResultNodeBase, NodeContext, IResultSource
    {
        public NullableResultBase(string name, NodeContext context) : base(name, context)
        {
        }
        /// <summary>
        /// Anything that calls CreateEmpty on these nodes must handle a null KeyInfo, because no
        /// empty key object is built.
        /// </summary>
        protected override KeyInfo CreateEmpty()
		{
			KeyInfo key = null;
			return key;
		}
    }

}
