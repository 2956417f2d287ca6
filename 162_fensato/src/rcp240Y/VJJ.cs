namespace rcp240Y {
   internal sealed class VJJ : Fsd  {
      /// <summary>
      /// Passes null as the base's first argument, with v as the second.
      /// </summary>
      public VJJ(object v) : base(null, v) {}
      protected internal override FXG DDU() {
         // Each call returns a new VHC built from false and this instance.
         FXG v = new VHC(false, this);
         return v;
      }
   }
}
