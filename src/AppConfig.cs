/*
 * Reads the connect-timeout text from an XML config file and returns an empty string if loading or
 * finding the element fails for any reason.
 */
using System.Xml.Linq;

namespace WebToolStarter
{
    public class AppConfig
    {
        public static string GetConnectTimeout(string file)
        {
            string strConnectTimeout = string.Empty;
            try
            {
                strConnectTimeout = XDocument.Load(file).Element(Properties.Resources.CONFIG).Element(Properties.Resources.CONFIG_CONNECT_TIMEOUT).Value;
            }
            catch
            { }

            return strConnectTimeout;
        }
    }
}
