/*
 * Produces this object's text by passing itself and its Depth value to an ObjectRenderer.
 */
using System;

namespace App.Interop
{
    internal class DepthRenderer : Renderable
    {
        /// <summary>
        /// Read at each ToString call, so later changes apply.
        /// </summary>
        internal int Depth = 1;

        internal DepthRenderer()
        {
        }

        public override String ToString()
        {
            ObjectRenderer renderer = new ObjectRenderer(this, this.Depth);
            String text = renderer.ToString();
            return text;
        }
    }
}
