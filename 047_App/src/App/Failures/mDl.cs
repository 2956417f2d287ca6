/*
 * MediaFileCollection gathers image bytes, skipping any file name it already holds, and WriteAll
 * then stores each one in a ZipPackageWriter under "xl/media/". ZipPackageWriter passes its work
 * to a single OperationContext created in the constructor. AddEntry and WriteFileEntry store a
 * name and a byte array at the same context index, and HasEntry searches the stored names by exact
 * match. AddMedia relies on HasEntry before it reads a path, so duplicates are checked both by
 * short name in the collection and by full path in the writer.
 */
using System;
using System.IO;

namespace App.Failures
{
	/// <summary>
	/// XLSX媒体类，专门用于保存导出Excel工作簿里面xl/media文件夹下的二进制流文件。
	/// </summary>
	internal class MediaFileCollection
	{
		/// <summary>
		/// 图片名哈希表。
		/// </summary>
		private ObjectList names;
		
		/// <summary>
		/// 图片流哈希表。
		/// </summary>
		private ObjectList data;
		
		/// <summary>
		/// 构造函数。
		/// </summary>
		public MediaFileCollection()
		{
			// names and data are parallel lists: the name at index i belongs to the bytes at index
			// i, so every add must touch both lists in the same order.
			names = new ObjectList(0);
			data = new ObjectList(0);
		}
		
		/// <summary>
		/// 判断图片之前是否添加过。
		/// </summary>
		/// <param name="name">带后缀的图片名。</param>
		/// <returns>方法返回值：true表示图片之前添加过，false表示图片没有被添加过。</returns>
		public bool Contains(string name)
		{
			// Matching uses string.Equals on the part after the last "/", so it is case-sensitive
			// and ignores the folder: "a/x.png" and "b/x.png" count as the same image.
			return -1 != IndexOf(name);
		}
		
		/// <summary>
		/// 添加图片到媒体文件，添加之前先判断是否之前添加过，添加过的不能再添加，根据名称进行判断。
		/// </summary>
		/// <param name="writer">压缩文件夹对象。</param>
		/// <param name="path">工作簿里面媒体图片的文件路径。</param>
		public void AddMedia(ZipPackageWriter writer, string path)
		{
			//得到图片名。
			string imgName = PathUtil.K(path, path.LastIndexOf("/") + 1);
			
			//如果图片之前已经存储过了，直接返回。
			if (Contains(imgName))
				return;
			
			//判断压缩文件夹里面是否有这个图片。
			if (writer.HasEntry(path)) {
				//获取压缩文件对象。
				ProgressLogWriter reader = new ProgressLogWriter(writer.OpenProgressStream(path).Logger);
				
				// The reader is started with the path and finished before GetBuffer is called, so
				// the bytes are taken only after the read has finished.
				reader.Start(path);
				
				reader.Finish();
				
				//添加图片数据。
				data.Add(reader.GetBuffer());
				
				//添加图片名。
				names.Add(imgName);
				
				reader.Start();
			}
		}
		
		/// <summary>
		/// 媒体信息输出到压缩文件夹里面。
		/// </summary>
		/// <param name="writer">压缩文件夹对象。</param>
		public void WriteAll(ZipPackageWriter writer)
		{
			//压缩图片到媒体文件夹
			for (int i = 0; i < names.O(); i++) {
				// Each stored name gets the media folder prefix; for example, "image1.png" is
				// written as "xl/media/image1.png". The cast requires every item in data to be a
				// byte array.
				writer.AddEntry("xl/media/" + names.a(i), (byte[])data.a(i));
			}
		}
		
		/// <summary>
		/// 判断图片是否存储过。
		/// </summary>
		/// <param name="name">图片名。</param>
		/// <returns>方法返回值：图片存储的位置。</returns>
		private int IndexOf(string name)
		{
			//没有添加任何图片。返回-1。
			if (names.O() == 0) {
				// Only a shortcut: with no names, the loop below would also fall through to -1.
				return -1;
			} else {
				//遍历哈希表，判断图片是否之前存储过。
				for (int i = 0; i < names.O(); i++) {
					//如果图片之前存储过。
					if (name.Equals(names.a(i))) {
						return i;
					}
				}
			}
			
			//图片没有存储过。
			return -1;
		}
	}
	
	/// <summary>
	/// 图片导出为压缩文件类，输出流到压缩文件夹里面。
	/// </summary>
	internal class ZipPackageWriter : IBatchWriter
	{
		private OperationContext context = null;
		private ByteStream inputStream = null;
		
		public ZipPackageWriter()
		{
			context = new OperationContext(this, new object());
			context.T(true);
		}
		
		public void SetInputStream(ByteStream stream)
		{
			context.x(stream);
			inputStream = stream;
		}
		
		public void CloseInputStream()
		{
			if (inputStream != null) {
				try {
					inputStream.Bm();
					inputStream = null;
				} catch (IOException ex) {
					// inputStream is set to null only after Bm succeeds, so if closing fails the
					// field still holds the stream and a later call will try to close it again.
					throw new ProcessingException(501, "Close input stream error:" + ex);
				}
			}
		}
		
		public void SetCloseStreamAfterCompress(bool close)
		{
			if (close) {
				context.h("CloseStreamAfterCompress=true");
			} else {
				context.h("CloseStreamAfterCompress=false");
			}
		}
		
		public string GetCloseStreamAfterCompress()
		{
			string str = context.h("CloseStreamAfterCompress");
			return str;
		}
		
		public void Finish()
		{
			context.e();
		}
		
		public void SaveAs(string fileName)
		{
			context.QC(fileName);
			context.uk();
		}
		
		public void SetOutputFile(string fileName)
		{
			context.h("WriteToFile=true");
			context.QC(fileName);
		}
		
		public LogWriterBase OpenProgressStream(string name)
		{
			context.h("WriteToProgressEvent=true");
			FinishStep uxEventBuilder = new FinishStep(context);
			uxEventBuilder.Start(name);
			return uxEventBuilder;
		}
		
		public void AddEntry(string name, byte[] data)
		{
			context.h();
			// The slot is one less than the count reported after h(), and both the name and the
			// data are written to that same slot.
			int size = context.uC() - 1;
			context.T(size, name);
			context.O(size, data);
		}
		
		public void CloseProgressStream()
		{
			context.h("WriteToProgressEvent=false");
			context.N();
		}
		
		public void SetFileName(string fileName)
		{
			context.g(fileName);
		}
		
		public void WriteFileEntry(string fileName, byte[] data)
		{
			context.h("WriteToFile=true");
			context.g(fileName);
			context.O();
			context.h();
			// Unlike AddEntry, this path always writes the name and data to slot 0, after
			// switching the context to file output.
			int i = 0;
			context.T(i, fileName);
			context.O(i, data);
			context.d();
		}
		
		public bool HasEntry(string name)
		{
			int size = context.uC();
			
			for (int i = 0; i < size; i++) {
				// This is a linear scan over every stored name from slot 0 up to one less than
				// uC(), using exact string equality.
				if (context.L(i).Equals(name))
					return true;
			}
			
			return false;
		}
		
		public void WriteBatchFlags(int count, bool[] flags)
		{
			
		}
		
		public void WriteBatchCount(int count)
		{
			
		}
		
		public void WriteBatchRecordFlagged(string name, int index, int length, string value, bool[] flags)
		{
			
		}
		
		public void WriteBatchNames(string[] names, bool[] flags)
		{
			
		}
		
		public void WriteBatchList(int count, string[] values)
		{
			
		}
		
		public void WriteBatchBlobSized(byte[] data, string name, long size, int count)
		{
			
		}
	}
}
