/*
 * Holds a string R and an integer dls, both unset by default; gB does nothing.
 */
using dno4AK;
using dno373B;
using dno212c;
using dno220A;
using EvdeFen.EvdeFenF.dc;
using EvdeFen.EvdeFenSystem;


namespace dno220A {
 internal class BiT : EvdeFen.EvdeFenSystem.Co
 {
   public void gB()
    {
    }
    public string R = null;
    public int dls = 0;
 }
}
