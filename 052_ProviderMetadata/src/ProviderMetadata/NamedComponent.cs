/*
 * A sealed, internal component type with no members of its own; its constructor hands name and
 * options straight to ComponentBase.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Runtime.Versioning;
using Microsoft.VisualBasic;
using System.Timers;

namespace ProviderMetadata
{
    internal sealed class NamedComponent : ComponentBase
    {
        public NamedComponent(string name, ComponentOptions options) : base(name, options)
        {
        }
    }
}
