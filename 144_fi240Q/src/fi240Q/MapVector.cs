/*
 * A repeated vector whose single child field is checked as map data before the child vector is
 * built. GetObject(int) is inherited from RepeatedVector. The keyed getters pass the position and
 * the key straight to the child vector.
 */
using System;
using fi240Q;

namespace fi240Q
{
    internal sealed class MapVector : RepeatedVector
    {
        public MapVector(heB A_0) : base(A_0)
        {
        }

        public override void InitializeChildren(OGI<heB> A_0)
        {
            // Zero children or more than one child throw, as in RepeatedVector.
            bool flag = A_0.fU() != 1;
            if (flag)
            {
                throw new ArgumentException(
                    "RepeatedVector have only one child. Found: " + A_0);
            }

            heB heB = A_0.US(0);

            flag = heB.C() != 13 && heB.h();
            if (flag)
            {
                throw new ArgumentException("Map data should be a non-nullable struct type.");
            }

            // The child must have exactly two sub-fields by Q(), and the first one, from B(0),
            // must have h() false; each failed check throws ArgumentException before childVector
            // is assigned.
            flag = heB.Q() != 2;
            if (flag)
            {
                throw new ArgumentException(
                    "Map data should be a struct with 2 children. Found: " + heB.Q());
            }

            heB field = heB.B(0);

            flag = field.h();
            if (flag)
            {
                throw new ArgumentException("Map data key type should be a non-nullable");
            }

            childVector = het.T(heB).T();
        }

        /// <summary>
        /// Always a one-element list holding childVector, which is null if InitializeChildren has
        /// not run.
        /// </summary>
        public override OGI<ArrowVector> GetChildren()
        {
            OGI<ArrowVector> oGI = new OGI<ArrowVector>();
            oGI.Add(childVector);
            OGI<ArrowVector> result = oGI;
            return result;
        }

        /// <summary>
        /// The position is not translated through offsetBuffer; the child receives pos unchanged,
        /// along with the key.
        /// </summary>
        public override object GetObject(int pos, string key)
        {
            object result = childVector.GetObject(pos, key);
            return result;
        }

        public override sbyte GetByte(int pos, string key)
        {
            sbyte result = childVector.GetByte(pos, key);
            return result;
        }

        public override short GetShort(int pos, string key)
        {
            short result = childVector.GetShort(pos, key);
            return result;
        }

        public override int GetInt(int pos, string key)
        {
            int result = childVector.GetInt(pos, key);
            return result;
        }

        public override long GetLong(int pos, string key)
        {
            long result = childVector.GetLong(pos, key);
            return result;
        }

        public override float GetFloat(int pos, string key)
        {
            float result = childVector.GetFloat(pos, key);
            return result;
        }

        public override double GetDouble(int pos, string key)
        {
            double result = childVector.GetDouble(pos, key);
            return result;
        }
    }
}
