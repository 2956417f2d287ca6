/*
 * Holds nine fkZ objects and one integer, each read through its own getter; x resets them all, and
 * Clone makes a shallow copy.
 */
using System;

namespace ke230h {
internal sealed class aLV : ICloneable
{
    public void x()
    {
        // Calls N on every fkZ field in declaration order and sets _number to 0 at its declared
        // position.
        _text1.N();
        _text2.N();
        _text3.N();
        _text4.N();
        _number = 0;
        _text5.N();
        _text6.N();
        _text7.N();
        _text8.N();
        _text9.N();
    }

    public string g()
    {
        // Each string getter returns l() of one field: g _text1, l _text2, S _text3, b _text4, f
        // _text5, h _text6, N _text7, c _text8, q _text9.
        var e = _text1.l();
        return e;
    }

    public string l()
    {
        var e = _text2.l();
        return e;
    }

    public string S()
    {
        var e = _text3.l();
        return e;
    }

    public string b()
    {
        var e = _text4.l();
        return e;
    }

    public int a()
    {
        var e = _number;
        return e;
    }

    public string f()
    {
        var e = _text5.l();
        return e;
    }

    public string h()
    {
        var e = _text6.l();
        return e;
    }

    public string N()
    {
        var e = _text7.l();
        return e;
    }

    public string c()
    {
        var e = _text8.l();
        return e;
    }

    public string q()
    {
        var e = _text9.l();
        return e;
    }

    public object Clone()
    {
        // MemberwiseClone copies references, so the clone shares all nine fkZ objects with this
        // instance while _number is copied; x on either calls N on the same objects.
        var e = MemberwiseClone();
        return e;
    }

    private fkZ _text1 = new fkZ();
    private fkZ _text2 = new fkZ();
    private fkZ _text3 = new fkZ();
    private fkZ _text4 = new fkZ();
    private int _number;
    private fkZ _text5 = new fkZ();
    private fkZ _text6 = new fkZ();
    private fkZ _text7 = new fkZ();
    private fkZ _text8 = new fkZ();
    private fkZ _text9 = new fkZ();
}
}
