using System.IO;
using System.Net;
using System.Text;

namespace Velveria.Framework.Util
{
    public class NetLib
    {
        /// <summary>
        /// Decodes as UTF-8 whatever the page declares; errors throw, and the streams are closed
        /// either way.
        /// </summary>
        public static string WebReader(string strUrl)
        {
            string strData = string.Empty;

            Stream resultStr = new WebClient().OpenRead(strUrl);
            StreamReader reader = new StreamReader(resultStr, Encoding.UTF8);
            try
            {
                strData = reader.ReadToEnd();
            }
            finally
            {
                resultStr.Close();
                reader.Close();
            }

            return strData;
        }
    }
}
