/*
 * Abstract base over bfx that forwards name and owner to its base constructor, and whose jI
 * override returns null.
 */
using System.Resources;

namespace gto170b
{
	internal abstract class bfG : bfx, bRR, bRd
	{
        public bfG(string name, bRR owner):base(name,owner){}

        #region Method

        protected override byl jI()
        {
            byl result = null;
            return result;
        }
        #endregion
    }
	 
}
