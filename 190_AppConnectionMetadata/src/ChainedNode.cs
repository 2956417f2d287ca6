/*
 * A sealed node whose descriptor is a wrapper built around the node itself.
 */
using System;

namespace App.ConnectionMetadata
{
  internal sealed class ChainedNode : NodeBase
  {
    /// <summary>
    /// Passes null as the base's first argument and forwards the given object.
    /// </summary>
    public ChainedNode(Object n) : base(null, n) { }

    protected internal override NodeDescriptor CreateDescriptor()
    {
      // Each call creates a new wrapper rather than reusing an earlier one.
      NodeDescriptor n = new NodeWrapper(false, (NodeBase)this);
      return n;
    }

  }

}
