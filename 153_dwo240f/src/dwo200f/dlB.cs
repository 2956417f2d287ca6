/*
 * Chooses a transfer client from the code that dlk.q returns for the url. Codes 1 and 4 to 8
 * create dlx, 2 creates dlo, and 9 creates dly. Each client is initialised with the same url, item
 * and processor before being returned. For any other code the result is null.
 */
using dwo200f;
using MelmeTro;

namespace dwo200f {
	/// <summary>
	/// 文件传输客户端工厂类
	/// </summary>
	internal class dlB {
		
		/// <summary>
		/// 创建具体的文件传输客户端
		/// </summary>
		/// <param name="url">连接字符串</param>
		/// <param name="item">连接参数</param>
		/// <returns>具体的文件传输客户端</returns>
        public static dlc W(string url, RSBItem item) {
            // This overload supplies no processor, so the chosen client receives null for it.
            dlc result = Y(url, item, null);
            return result;
        }

		/// <summary>
		/// 创建具体的文件传输客户端
		/// </summary>
		/// <param name="url">连接字符串</param>
		/// <param name="item">连接参数</param>
		/// <param name="processor">处理XML和CSV文件的类</param>
		/// <returns>具体的文件传输客户端</returns>
            public static dlc Y(string url, RSBItem item, dlr processor) {
                dlc result = null;
                // The url alone decides the client type; item is only passed through for
                // initialisation.
                int type = dlk.q(url);
                switch (type) {
                    case 1:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        dlx fileClient = new dlx();
                        fileClient.N(url, item, processor);
                        result = fileClient;
                        break;
                    case 2:
                        dlo secondClient = new dlo();
                        secondClient.oo(url, item, processor);
                        result = secondClient;
                        break;
                    case 9:
                        dly thirdClient = new dly();
                        thirdClient.oo(url, item, processor);
                        result = thirdClient;
                        break;
                }

                // Unrecognised codes leave result null, so callers must check for null before
                // using the client.
                return result;
            }
        }
}
