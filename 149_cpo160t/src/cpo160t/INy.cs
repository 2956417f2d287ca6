/*
 * Reads a file one byte at a time and emits one row for each separator-delimited segment, with its
 * 1-based line number. After each byte, GetIndex checks whether the buffered bytes end with the
 * encoded separator. On a match, Get takes the bytes before the separator, a row is sent and the
 * buffer is cleared. Whatever remains after the last separator is always sent as a final row, even
 * when empty.
 */
using System;
using System.Text;

using System.IO;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cpo160t
{
   class INy : IExecuteWithLogging
   {
      public string GetSchemaXML()
      {
         string schema = "<rsb:info desc='Reads a text file and pushes the data out.'>"
         	+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
         	+ "<input name=file desc='The name of the file to read.' required=true/>"
         	+ "<input name=separator desc='The separator of the file.' default='\n' />"
            + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
            + "<output name=line desc='The Line number of the file'/>"
            + "<output name=data desc='The file data.'/>"
            + "</rsb:info>";

         return schema;
      }

      public void ExecuteWithLogging(IRSBResult result)
      {
         IBasicFileService newFileService =(BasicFileService)result.GetService("file.service");

         string filePath;

         try
         {
            filePath = RSBUtils.DecodeValue(result.MapPath(result.GetInputParam("file")), "utf-8");
         }
         catch (System.Exception e)
         {
            throw new RSBException("file:readLine", RSBUtils.GetErrMsg(e));
         }

         string normPath;
         string sep = "\n";
         IBasicFileOutputStream output = null;
         string encoding = "";

         try
         {
            normPath = newFileService.NormalizePath(filePath);
            output = (IBasicFileOutputStream)newFileService.OpenFile(filePath, "r", false);

            // The "\n" default set above is replaced by whatever the input returns.
            sep = result.GetInputParam("separator");
            encoding = (result.GetInputParam("encoding") ?? "UTF-8").ToUpper();

            int read;
            int i = 1;
            byte[] buf = new byte[1];
            byte[] extraBuf = new byte[0];


            while ((read = output.Read(buf)) != -1)
            {
               extraBuf = Combine(extraBuf, buf);
               // Checking only the end of the buffer is enough because the buffer is cleared after
               // every match.
               int index = GetIndex(extraBuf, sep, encoding);

               if (index != -1)
               {
                  result.SetOutputParam("data", RSBUtils.ConstructString(Get(extraBuf, index), encoding));
                  result.SetOutputParam("line", "" + i);
                  result.SendResults("File read.", "File data for " + normPath);
                  extraBuf = new byte[0];
                  i++;
               }
            }
            output.CloseFile();
            // Cleared so the finally block does not close the stream a second time.
            output = null;
            result.SetOutputParam("data", RSBUtils.ConstructString(extraBuf, encoding));
            result.SetOutputParam("line", "" + i);
            result.SendResults("File read.", "File data for " + normPath);
         }
         catch (System.IO.IOException e)
         {
            throw new RSBException("file:read", RSBUtils.GetErrMsg(e));
         }
         finally
         {
            if (output != null)
            {
               output.CloseFile();
            }
         }
      }
      /// <summary>
      /// Compares from the end, returning the index where the separator starts if arr ends with it,
      /// or -1 otherwise, including when arr is shorter. For example, arr "ab\r\n" with sub "\r\n"
      /// matches two bytes and returns 2.
      /// </summary>
      private int GetIndex(byte[] arr, string sub, string encodingName)
      {
         Encoding enc = Encoding.GetEncoding(encodingName);
         byte[] subarr = enc.GetBytes(sub);
         int subI = -1;
         int arrI = 0;

         subI = subarr.Length - 1;
         arrI = arr.Length - 1;
         while (arrI >= 0 && subI >= 0)
         {
            if (subarr[subI] != arr[arrI])
            {
               return -1;
            }
            subI--;
            arrI--;
         }
         if (subI == -1)
         {
            return arrI + 1;
         }
         else if (arrI == -1)
         {
            return -1;
         }
         else return -1;
      }
      private byte[] Combine(byte[] first, byte[] second)
      {
         byte[] combined = new byte[first.Length + second.Length];

         for (int i = 0; i < first.Length; i++)
            combined[i] = first[i];

         for (int i = 0; i < second.Length; i++)
            combined[first.Length + i] = second[i];

         return combined;
      }
      /// <summary>
      /// Returns a copy of the first max bytes of arr.
      /// </summary>
      private byte[] Get(byte[] arr, int max)
      {
         byte[] combined = new byte[max];

         for (int i = 0; i < max; i++)
            combined[i] = arr[i];

         return combined;
      }
   }
}
