/*
 * Defines a sealed value reference that only forwards its name and context to ValueReferenceBase
 * and exposes one shared label string.
 */
using System.Windows.Forms;
using System.Data.Common;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Records
{
    internal sealed class FunctionValueHolder: ValueReferenceBase
    {
        public FunctionValueHolder(string name, NodeContext context) : base(name, context)
        {
        }
        /// <summary>
        /// Static and not readonly, so every instance shares this label and any code can reassign
        /// it.
        /// </summary>
        public static string FunctionValueLabel = "VALUEOFFUNC";
    }
}
