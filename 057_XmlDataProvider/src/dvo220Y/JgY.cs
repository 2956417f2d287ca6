/*
 * Writes data to the Jge given to the constructor in 16-byte blocks. Each block goes through g.K,
 * then through the keyed hash in dpj, then to H, so the MAC covers the bytes g.K has worked on.
 * The constructor writes s and t ahead of any data, uJ keeps an incomplete tail in dpl, and
 * FinishOutput, reached through Ns or Q, handles that tail and appends 10 MAC bytes. After that
 * dpk makes uJ throw. Failures inside the crypto steps are rethrown as IOException with FF.K's
 * message.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace dvo220Y
{
internal sealed class JgY : Jge
{
    internal Jge H = null;
    internal byte[] dpi = null;
    internal byte[] u = null;
    internal byte[] s = null;
    internal byte[] t = null;
    internal Zo g = null;
    internal KeyedHashAlgorithm dpj = null;
    /// <summary>
    /// Counts only the bytes of s and t plus the 10 MAC bytes; data passed to uJ is not added.
    /// </summary>
    internal int v = 0;
    internal bool dpk = false;
    /// <summary>
    /// dpl holds an unfinished 16-byte block, and a says how many of its leading bytes are in use,
    /// from 0 to 15 between calls.
    /// </summary>
    internal byte[] dpl = new byte[16];
    internal int a = 0;

    public JgY(Jge output, int strength, byte[] password, ZP info)
    {
        this.H = output;
        try
        {
            this.InitCrypto(strength, password, info);
        }
        catch (Exception e)
        {
            throw new IOException(FF.K(e));
        }
        output.uJ(this.s, 0, this.s.Length);
        output.uJ(this.t, 0, this.t.Length);
        this.v += this.s.Length + this.t.Length;
    }

    private void InitCrypto(int strength, byte[] password, ZP info)
    {
        Zb parameters = new Zb(strength);
        info.K(password, parameters);
        this.s = info.yl();
        this.dpi = info.yC();
        this.u = info.yp();
        this.t = info.yD();
        try
        {
            this.g = new Zo(this.dpi);
            this.dpj = JX.v("hmacsha1");
            JX.a(this.dpj, this.u);
            this.dpj.Initialize();
        }
        catch (Exception e)
        {
            throw new IOException(FF.K(e));
        }
    }

    public int W()
    {
        int result = this.v;
        return result;
    }

    public void Nx(bool flag)
    {
    }

    public void uJ(byte[] buffer, int offset, int count)
    {
        if (this.dpk)
        {
            throw new IOException("Zip AES output was already finished.");
        }
        try
        {
            // With a = 8 and 10 new bytes, fill is 8, the block completes and is written, and the
            // 2 bytes left go to the code below, which places them from dpl[0] with a = 2.
            // Reaching that code with count > 0 always means a is 0.
            if (this.a > 0)
            {
                int fill = 0;
                fill = 16 - this.a;
                if (count < fill)
                {
                    fill = count;
                }
                JeJ.F(buffer, offset, dpl, this.a, fill);
                this.a += fill;
                if (this.a == 16)
                {
                    this.g.K(dpl);
                    byte[] macOutput = new byte[dpl.Length];
                    dpj.TransformBlock(dpl, 0, dpl.Length, macOutput, 0);
                    H.uJ(this.dpl, 0, 16);
                    this.a = 0;
                }
                offset += fill;
                count -= fill;
            }
            if (count > 0)
            {
                int whole = count - count % 16;
                if (whole > 0)
                {
                    byte[] block = JgX.A(buffer, offset, whole);
                    this.g.K(block);
                    dpj.TransformBlock(block, 0, block.Length, block, 0);
                    H.uJ(block, 0, block.Length);
                }
                JeJ.F(buffer, offset + whole, dpl, 0, count % 16);
                this.a = count % 16;
            }
        }
        catch (Exception e)
        {
            throw new IOException(FF.K(e));
        }
    }

    public void NI(int value)
    {
        byte[] single = new byte[1];
        single[0] = (byte)value;
        this.uJ(single, 0, 1);
    }

    public Jge Q()
    {
        Jge result;
        if (!dpk)
        {
            FinishOutput();
        }
        result = H;
        return result;
    }

    private void FinishOutput()
    {
        try
        {
            byte[] mac;
            if (this.a > 0)
            {
                // All 16 bytes of dpl go through g.K, but only the first a bytes enter the MAC and
                // reach H, so the output carries no padding.
                this.g.K(this.dpl);
                dpj.TransformBlock(dpl, 0, this.a, this.dpl, 0);
                H.uJ(dpl, 0, this.a);
            }
            dpj.TransformFinalBlock(cJ.apc, 0, 0);
            mac = JX.B(this.dpj);
            // Only 10 of the MAC bytes are written, and v counts the same 10.
            H.uJ(mac, 0, 10);
            this.v += 10;
            this.dpk = true;
        }
        catch (Exception e)
        {
            throw new IOException(FF.K(e));
        }
    }

    public void Ns()
    {
        // Unlike Q, a second call throws instead of returning.
        if (!dpk)
        {
            FinishOutput();
        }
        else
        {
            throw new IOException("Zip AES output was already finished.");
        }
    }

    public void Nt()
    {
        H.Nt();
    }

    public void NJ(string name)
    {
        throw new IOException("Not supported.");
    }

    public bool NM(string name)
    {
        throw new IOException("Not supported.");
    }

    public void Ng()
    {
        throw new IOException("Not supported.");
    }

    public bool Nq()
    {
        bool result = false;
        return result;
    }
}

} // end of namespace dvo220Y
