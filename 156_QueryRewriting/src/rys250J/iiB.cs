/*
 * Streams the rows of an operation result as an Atom-style XML document into the buffer inherited
 * from irZ. ES is called once per row. The first call writes the XML declaration and the root
 * element, each call appends one element, and the buffer is flushed to the response after every
 * 151 rows. Sp ends the stream: it closes the root element if any row was written, sets status 204
 * when there is no function or it has no properties, and flushes what remains.
 */
using System;

namespace rys250J
{
   internal sealed class iiB : irZ
   {
   public override void Sp(iXk _request)
   {
      // The footer is written only when ES has written the header, so an empty result never gets a
      // lone closing tag.
      if (_started) this.WriteFooter();
      
      if (_function == null || _function.deq.T() <= 0)
      {
         // Nothing to return: reply with 204 No Content.
         this.SetStatus(204);
      }
      
      WriteResponse(_request);
   }
   
   public override void ES(iXk _request, ihV _resource)
   {
      if (!_started)
      {
         this.WriteHeader();
         _started = true;
      }
      
      WriteEntry(_resource);
      _rowCount++;
      // The counter is checked after it is incremented, so the first flush comes after the 151st
      // entry; for 400 rows the flushes happen at 151 and 302, and Sp sends the last 98.
      if (_rowCount > 150)
      {
         WriteResponse(_request);
         _rowCount = 0;
      }
   }

   protected internal bool _started = false;
   protected internal int _rowCount = 0;

   protected internal void WriteHeader()
   {
      _xml.pI("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
      
      _xml.pI("<" + _title + 
         " xmlns=\"http://www.w3.org/2005/Atom\" ");
      _xml.pI("xmlns:m=\"" + GetMetadataNamespace() + "\" >\r\n");
   }
   
   protected internal void WriteEntry(ihV _resource)
   {
      // For container "Shop" and title "Orders" the attribute value becomes "Shop.OrdersOutput",
      // with the quotes included.
      string type = "\"" + _container + "." + _title + "Output\"";
      _xml.pI(Indent1 + "<element m:type=" + type + ">\r\n");
      
      // When the function lists a "*" property, every field the resource reports is written;
      // otherwise only the function's own property names are written, in their order, and a
      // missing value becomes an m:null element.
      if (F(_function))
      {
         iVB _field_names = _resource.vu("*", false);
      
         for (int i = 0; i < _field_names.T(); i++)
         {
            string _field_name = (string)_field_names.d(i);
            
            // Skip the @type fields.
            if (_field_name.EndsWith("@type")) continue;
            
            string _value = _resource.pu(_field_name);
            
            if (_value != null)
            {
               _xml.pI(Indent2 + "<" + _field_name + ">");
               _xml.pI(iQL.O(_value));
               _xml.pI("</" + _field_name + ">\r\n");
            }
            else
            {
               _xml.pI(Indent2 + "<" + _field_name + " m:null=\"true\"/>\r\n");
            }
         }
      }
      else
      {
         for (int i = 0; i < _function.deq.T(); i++)
         {
            iQg _property_ref = 
               ((iQg)_function.deq.d(i));
         
            string _field_name = _property_ref.N;
            string _value = _resource.pu(_field_name);
            
            if (_value != null)
            {
               _xml.pI(Indent2 + "<" + _field_name + ">");
               _xml.pI(iQL.O(_value));
               _xml.pI("</" + _field_name + ">\r\n");
            }
            else
            {
               _xml.pI(Indent2 + "<" + _field_name + " m:null=\"true\"/>\r\n");
            }
         }
      }
      
      _xml.pI(Indent1 + "</element>\r\n");
   }
   
   protected internal void WriteFooter()
   {
      _xml.pI("</" + _title + ">");
   }
   
   protected internal void SetStatus(int status)
   {
      iXe server = idL.c();
      if (server != null)
      {
         // A status of 400 or above is left alone, so a 204 never replaces an error that was set
         // earlier.
         if (server.r().C() < 400)
         {
            server.r().d(status);
         }
      }
   }
   }
}
