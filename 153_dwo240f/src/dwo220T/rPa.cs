using System;
using MelmeTro;

namespace dwo220T
{
    class rPa : rg
    {
        //for OBJECTS mode
        private bool objectsFilter = false;
        //for OBJECTSWITHVALUES mode
        private bool objectsWithValuesFilter = false;
        //for ARRAYS mode
        private bool arraysFilter = false;
        /// <summary>
        /// Last path sent in OBJECTSWITHVALUES mode, so that several values inside one object send
        /// their path only once in a row. It starts empty and lq does not reset it.
        /// </summary>
        private String lastPath = "";
        /// <summary>
        /// Attached to every output item through SetKeyIndex.
        /// </summary>
        private PkQ keyIndex = new PkQ();

		public rPa(MelmeTro.RSBContext context) : base(context)
		{	
		}

        public override void lq(gCx<string> jsonResources)
        {
            base.lq(jsonResources);
            // Unlike the other handlers, W is cleared on every lq, not only when the list is
            // empty.
            W.Clear();//Del InMemory output if no jsonResources in system

            // Rebuilt each run with "repeatelement" set to 0.
            keyIndex = new PkQ();
            keyIndex.U("repeatelement", 0);
        }

        public void om(string aValue)
        {
            // Reset the values
            objectsFilter = false;
            objectsWithValuesFilter = false;
            arraysFilter = false;

            if (aValue == null)
            {
                return;
            }

            // Same rules as the other filter setters: OBJECTS and OBJECTSWITHVALUES exclude each
            // other, and the last one listed wins.
            string[] values = Wv.cN(aValue.ToUpper(), ",");

            foreach (string value in values)
            {
                if (value.Equals("OBJECTS"))
                {
                    objectsFilter = true;
                    objectsWithValuesFilter = false;
                }
                else if (value.Equals("OBJECTSWITHVALUES"))
                {
                    objectsWithValuesFilter = true;
                    objectsFilter = false;
                }
                else if (value.Equals("ARRAYS"))
                {
                    arraysFilter = true;
                }
            }
        }

        public override void K(string aValue)
        {
		}

        public override void c(string sValue)
        {
            try
            {
                if (aks != null)
                    return;

                base.c(sValue);

                // A path is sent at the root token (akx == rj.r with one entry in all) and for
                // each aln case whose entry below the top of all is "[". Any other aln case sends
                // only when objectsFilter is set, and s sends only when arraysFilter is set.
                if (akx == rj.r && all.T() == 1)//beginning of the response
                {
                    SendCurrentPath();
                }
                else if (aln)
                {
                    int index = all.T() - 2;
                    if (all.Y(index).Equals("[")) //lay of ARRAY
                    {
                        SendCurrentPath();
                    }
                    else if (objectsFilter)//if it's a fake array
                    {
                        SendCurrentPath();                                              
                    }
                }
                else if (s && arraysFilter)//array in array
                {
                    SendCurrentPath();
                }
            }
            catch (Exception e)
            {
                aks = e;
            }
        }

        public override void j(string sValue)
        {
            try
            {
                if (aks != null)
                    return;

                base.j(sValue);
                // index is checked to be ≥ 0 before all.Y is read, because all.f() > 1 alone does
                // not bound all.T() here.
                if (objectsWithValuesFilter && all.f() > 1)
                {
                    int index = all.T() - 2;
                    if (index >= 0 && (all.Y(index).Equals("[") || all.Y(index).Equals("{"))) //lay of ARRAY
                    {
                        String sCurrentPath = I.ToString();
                        // Consecutive values in the same object share one path, so only the first
                        // of them sends it.
                        if (!this.lastPath.Equals(sCurrentPath))
                        {
                            this.SendPath(sCurrentPath);
                        }

                        //in OBJECTSWITHVALUES mode, send previous iteration
                        this.lastPath = sCurrentPath;                        
                    }
                }
            }
            catch (Exception e)
            {
                aks = e;
            }
        }
        protected internal override void lB(string aValue)
        {
		}

        //send valid resource only
        private void SendCurrentPath()
        {
            this.SendPath(I.ToString());
        }
        private void SendPath(String aValue)
        {

            // The path is the only element of the vector, so every item holds exactly one value.
            Pun vct = new Pun();
            vct.Add(aValue);

            MelmeTro.RSBItem item = alk.GetOutputItem();
            item.UseVectorItem(true);
            item.SetValues(vct);
            item.SetKeyIndex(keyIndex);

            // Without alm the item is pushed directly; with alm it is handed to alm.ln together
            // with alk.
            if (alm == null)
            {
                alk.PushItem();
            }
            else
            {
                alm.ln(alk);
            }
        }
	}
}
