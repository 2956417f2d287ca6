/*
 * Seven members. IX takes another cpG and a cVZ and returns an int, vy returns an object, and eB
 * and et each take one.
 */
namespace rxo220u
{
    internal interface cpG
    {
        object vy();
        void eB(object input);
        void et(object input);
        bool va();
        int IX(cpG input1, cVZ input2);
        int vN();
        int ve();
    }
}
