/*
 * Holds several small data classes and one output wrapper. FWe is an "item" node built on FWt. Its
 * title, description and link are set as named children, and an optional comment is written after
 * the base output. D caches the rendered text and renders it again while K is set. FWC collects
 * written bytes in a fixed buffer, passes them through an ICryptoTransform to another AHg, and
 * finishes the transform when vNW or vNd is called. FWQ, FWu, FWO and FWv keep request,
 * name/value, settings and response fields as FFk texts behind get/set pairs, and they differ in
 * how deeply Clone copies them.
 */
using System;
using System.Data.Odbc;
namespace alviNor {
    internal sealed class FWe: FWt
    {
        public FWe()
            : this("", "", "")
        {
        }

        /// <summary>
        /// cachedText holds the last text rendered by D. It is replaced only while K is true.
        /// </summary>
        private String cachedText = "";
        /// <summary>
        /// itemComment is written after the base output by vNv, and Clone passes it to the copy
        /// through G.
        /// </summary>
        private String itemComment = "";

        // Builds an item with no children, for use as a clone target.
        private FWe(Boolean empty)
            : base("item", "")
        {
            // K is set on construction, so the first call to D renders the item instead of
            // returning the empty cachedText.
            K = true;
        }

        public FWe(String title, String description, String link)
            : base("item", "")
        {
            K = true;

            // Each value goes through T under its element name, in the order title, description,
            // link.
            this.B(title);
            this.P(description);
            this.L(link);
        }

        public String D()
        {
            // While K is true, the item is rendered again into a new tQj through SG. Otherwise the
            // text from an earlier call is returned. D does not clear K itself.
            if (K)
            {
                tQj temp = new tQj();
                SG(temp);
                cachedText = temp.e();
            }

            return cachedText;
        }

        public void P(String description)
        {
            T("description", description);
        }

        public void L(String link)
        {
            T("link", link);
        }

        public void B(String title)
        {
            T("title", title);
        }

         
        public void G(String comment)
        {
            itemComment = comment;
            // Setting K makes the next D render again, because the comment changes what vNv
            // writes.
            K = true;
        }

         
        public override Object Clone()
        {
            // The private constructor gives an item with no title, description or link children,
            // so the loop below adds only the source's children and nothing is duplicated.
            FWe newObject = new FWe(true);

            // Children that implement ICloneable are cloned through FWt.Clone, so nested items are
            // copied too. Other children are added as the same object and stay shared with the
            // source.
            for (int i = 0; i < ((AHu)this).o(); i++)
            {

                if (B(i) is ICloneable)
                {
                    newObject.Add(((FWt)B(i)).Clone());
                }
                else
                {
                    newObject.Add(B(i));
                }
            }
            newObject.G(itemComment);

            return newObject;
        }

         
        public override void vNv(tQj buffer)
        {
            base.vNv(buffer);

            // An empty comment adds nothing. A non-empty one follows the base output and ends with
            // CRLF.
            if (itemComment.Length > 0)
            {
                buffer.vtH(itemComment + "\r\n");
            }
        }

    }
     
     
     

     
    internal sealed class FWC: AHg
    {
        /// <summary>
        /// output receives the transformed bytes and encryptor does the transform. Both are
        /// supplied by the caller and kept for the life of the object.
        /// </summary>
        private AHg output = null; private System.Security.Cryptography.ICryptoTransform encryptor = null; 

        /// <summary>
        /// pending collects written bytes until it is full. pendingCount is how many of its leading
        /// bytes are in use, from 0 up to pending.Length.
        /// </summary>
        private byte[] pending = null;
        private int pendingCount = 0;

        public FWC(AHg output, System.Security.Cryptography.ICryptoTransform encryptor)
        {
            this.output = output;
            this.encryptor = encryptor;
            // The buffer length is 10000 times the value ACC.n returns for this encryptor.
            this.pending = new byte[ACC.n(encryptor) * 10000];
        }

        public override void vNW()
        {
             
            // P(true) sends any buffered bytes through TransformFinalBlock, so the transform is
            // finished before output is asked to do the same.
            P(true);

            this.output.vNW();
        }

        public override void Sr(int b)
        {
             
             
            // A full buffer is flushed before the next byte is stored, so pendingCount never
            // exceeds pending.Length.
            if (pendingCount >= pending.Length)
            {
                P(false);
            }

            pending[pendingCount++] = (Byte)b;
        }

         
        public override void Sr(byte[] buffer)
        {
             
             
            by(buffer, 0, buffer.Length);
        }

         
        /// <summary>
        /// Input is placed in chunks that fit the free room in pending. For example, with a
        /// 20000-byte buffer holding 19000 bytes, writing 5000 bytes stores 1000, flushes the full
        /// buffer through P(false), then stores the remaining 4000.
        /// </summary>
        public override void by(Byte[] buffer, Int32 offset, Int32 count)
        {
             
             
            Int32 processed = 0;

            while (processed < count)
            {
                 
                 

                 
                // This check runs at the top of every pass, so a buffer filled by the previous
                // pass is flushed before more bytes are placed.
                if (pendingCount >= pending.Length)
                {
                    P(false);
                }

                 
                 
                // amount is never more than the bytes still to place or the free room in pending,
                // so the loop ends once count bytes are handled. With count 0 it does not run at
                // all.
                Int32 amount = System.Math.Min(count - processed, pending.Length - pendingCount);

                tQW.k(buffer, offset + processed, pending, pendingCount, amount);

                 
                 
                processed += amount;

                 
                 
                pendingCount += amount;
            }
        }

        /// <summary>
        /// Sends the buffered bytes through encryptor, writes the result to output and empties the
        /// buffer. With nothing buffered it returns at once, and TransformFinalBlock is not called.
        /// </summary>
        public void P(bool final)
        {

            if (pendingCount == 0)
            {
                return;
            }

            try
            {

                 
                // A partly filled buffer or a final flush goes through TransformFinalBlock, which
                // ends the transform. Only a full buffer flushed with final false goes through
                // TransformBlock. The writers in this class call P(false) only when the buffer is
                // full.
                if ((pendingCount < pending.Length) || final)
                {
                    output.Sr(encryptor.TransformFinalBlock(pending, 0, pendingCount));
                    pendingCount = 0;
                }
                else
                {
                    // Room for the result is 10000 times ACC.e for this encryptor, and only the
                    // count returned by TransformBlock is written on to output.
                    byte[] encrypted = new byte[ACC.e(encryptor) * 10000];

                    Int32 actual = encryptor.TransformBlock(pending, 0, pendingCount, encrypted, 0);
                      
                     
                    output.by(encrypted, 0, actual);
                    pendingCount = 0;
                }
            }
            catch (System.Exception e)
            {
                // Any failure from the transform or from output is rethrown as Fsk with code 2801.
                // pendingCount then keeps its value, because the reset comes after the write.
                throw new Fsk(2801, "Error Encrypting data: " + Fsk.k(e));
            } 
        }

        public override void vNd()
        {
             
            // vNd finishes through vNW first, so the buffered bytes and the final block reach
            // output before output.vNd is called.
            vNW();

             
            output.vNd();
        }

   
                    
    }

     
    internal sealed class FWQ: System.ICloneable
    {
        /// <summary>
        /// Each part of the request is kept in its own FFk. The getters read it with vgF, and the
        /// setters pass the text to R.
        /// </summary>
        private FFk method        = new FFk();
        private FFk uri           = new FFk();
        private FFk qs            = new FFk();
        private FFk httpVersion   = new FFk();
        private FFk body          = new FFk();

        public FWQ()
        {
        }

        public String a()
        {
            String temp = method.vgF();
            return temp;
        }

        public void k(String val)
        {
            method.R(val);
        }

        public String D()
        {
            String temp = uri.vgF();
            return temp;
        }

        public void e(String val)
        {
            uri.R(val);
        }

        public String P()
        {
            String temp = qs.vgF();
            return temp;
        }

        public void L(String val)
        {
            qs.R(val);
        }


        public String V()
        {
            String temp = httpVersion.vgF();
            return temp;
        }


        public void I(String val)
        {
            httpVersion.R(val);
        }

        public String Y()
        {
            String temp = body.vgF();
            return temp;
        }


        public void s(String val)
        {
            body.R(val);
        }

        public Object Clone()
        {
            // MemberwiseClone copies the field references, so the clone and this object share the
            // same five FFk instances, and a set on one is seen by the other.
            Object temp = MemberwiseClone();
            return temp;
        }
    }

    internal sealed class FWu : System.ICloneable
    {
        private FFk name = new FFk();
        private FFk value = new FFk();

        public FWu()
        {
        }

        public String I()
        {
            String temp = name.vgF();
            return temp;
        }

        public void L(String val)
        {
            name.R(val);

            // After the name is stored, it is checked against the x-amz-meta- and x-goog-meta-
            // texts, and the numbers passed to B, 11 and 12, are the lengths of those two texts.
            // The amz check comes first, so a name that matches it never reaches the goog check.
            if (name.kM("x-amz-meta-"))
            {
                name.B(11);
            }
            else if (name.kM("x-goog-meta-"))
            {
                name.B(12);
            }
        }

        public String x()
        {
            String temp = this.value.vgF();
            return temp;
        }

        public void T(String val)
        {
            this.value.R(val);
        }

        public Object Clone()
        {
            // The copy gets its own name and value buffers holding the same text.
            FWu temp = (FWu)MemberwiseClone();
            temp.name = new FFk();
            temp.name.R(name.vgF());
            temp.value = new FFk();
            temp.value.R(this.value.vgF());
            return temp;
        }
    }

    internal sealed class FWO: System.ICloneable
    {
        private Boolean isTemplate = false;
        private Boolean enabled = true;
        private long maxResults = 0;

        private FFk method = new FFk();
        private FFk url = new FFk();
        private FFk request = new FFk();
        private FFk keyID = new FFk();
        private FFk @string = new FFk();
        private FFk requestheaders = new FFk();
        private FFk extraheaders = new FFk();
        private FFk searchHeaders = new FFk();

        public FWO()
        {
            // The constructor reuses s, so a new object and a reset one start from the same
            // values.
            s();
        }

        /// <summary>
        /// Restores the defaults: not a template, enabled, maxResults 0, and vgS called on every
        /// FFk field. It is a different method from s(String), which sets the request headers text.
        /// </summary>
        public void s()
        {
            isTemplate = false;
            enabled = true;
            maxResults = 0;

            method.vgS();
            url.vgS();
            request.vgS();
            keyID.vgS();
            @string.vgS();
            requestheaders.vgS();
            extraheaders.vgS();
            searchHeaders.vgS();
        }

        public Boolean a()
        {
            Boolean temp = isTemplate;
            return temp;
        }

        public void w(Boolean val)
        {
            isTemplate = val;
        }

        public String h()
        {
            String temp = method.vgF();
            return temp;
        }

        public void u(String val)
        {
            method.R(val);
        }

        public String R()
        {
            String temp = url.vgF();
            return temp;
        }

        public void o(String val)
        {
            url.R(val);
        }

        public Boolean V()
        {
            Boolean temp = enabled;
            return temp;
        }

        public void m(Boolean val)
        {
            enabled = val;
        }

        public String P()
        {
            String temp = request.vgF();
            return temp;
        }

        public void n(String val)
        {
            request.R(val);
        }

        public String o()
        {
            String temp = keyID.vgF();
            return temp;
        }

        public void G(String val)
        {
            keyID.R(val);
        }

        public String u()
        {
            String temp = @string.vgF();
            return temp;
        }

        public void a(String val)
        {
            @string.R(val);
        }

        public long j()
        {
            long temp = maxResults;
            return temp;
        }

        public void L(long val)
        {
            maxResults = val;
        }

        public String e()
        {
            String temp = requestheaders.vgF();
            return temp;
        }

        public void s(String val)
        {
            requestheaders.R(val);
        }

        public String T()
        {
            String temp = extraheaders.vgF();
            return temp;
        }

        public void wi(String val)
        {
            extraheaders.R(val);
        }

        public String k()
        {
            String temp = searchHeaders.vgF();
            return temp;
        }

        public void ww(String val)
        {
            searchHeaders.R(val);
        }

        /// <summary>
        /// Builds a separate FFk holding the text read from source, so each copy made by Clone has
        /// its own buffer.
        /// </summary>
        private static FFk CopyBuffer(FFk source)
        {
            FFk result = new FFk();
            result.R(source.vgF());
            return result;
        }

        public Object Clone()
        {
            // The flags and maxResults are copied by value, and each FFk field gets its own copy,
            // so the clone and the original can be changed independently.
            FWO temp = (FWO)MemberwiseClone();
            temp.method = CopyBuffer(method);
            temp.url = CopyBuffer(url);
            temp.request = CopyBuffer(request);
            temp.keyID = CopyBuffer(keyID);
            temp.@string = CopyBuffer(@string);
            temp.requestheaders = CopyBuffer(requestheaders);
            temp.extraheaders = CopyBuffer(extraheaders);
            temp.searchHeaders = CopyBuffer(searchHeaders);
            return temp;
        }
    }

    internal sealed class FWv : System.ICloneable
    {
        /// <summary>
        /// status and size are plain values, while the text fields use FFk like the other classes
        /// here.
        /// </summary>
        private int status = 0;
        private long size = 0;

        private FFk method = new FFk();
        private FFk statusMessage = new FFk();
        private FFk contentType = new FFk();
        private FFk allow = new FFk();
        private FFk url = new FFk();

         
        public FWv()
        {
        }

        public String G()
        {
            String temp = method.vgF();
            return temp;
        }

        public String V()
        {
            String temp = statusMessage.vgF();
            return temp;
        }

        public String e()
        {
            String temp = contentType.vgF();
            return temp;
        }

        public String j()
        {
            String temp = allow.vgF();
            return temp;
        }

        public String h()
        {
            String temp = url.vgF();
            return temp;
        }


        public Int32 x()
        {
            int temp = status;
            return temp;
        }

        public long u()
        {
            long temp = size;
            return temp;
        }


        public void h(String val)
        {
            method.R(val);
        }

        public void o(String val)
        {
            statusMessage.R(val);
        }

        public void T(String val)
        {
            contentType.R(val);
        }

        public void G(String val)
        {
            allow.R(val);
        }

        public void u(String val)
        {
            url.R(val);
        }

        public void Q(Int32 val)
        {
            status = val;
        }

        public void B(long val)
        {
            size = val; 
        }


        public Object Clone()
        {
            // MemberwiseClone copies status and size by value but shares the five FFk instances
            // with the clone.
            Object temp = MemberwiseClone();
            return temp;
        }
    }

    
    
}
