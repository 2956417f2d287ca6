namespace rxo220u
{
    internal interface XZ
    {
        Xl HW();
        string HD();
        int HI();
        void IW(int input);
        bool HH();
        void ID(bool input);
        JGh Hy();
        void II(JGh input);
        JGp Ha();
        void IH(JGp input);
        void HN();
        void Iy(bool input);
        bool He();

    }
}
