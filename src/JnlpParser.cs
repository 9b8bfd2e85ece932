/*
 * Reads a JNLP descriptor with LINQ to XML. It finds the first jar under jnlp/resources and builds
 * java command-line arguments from the properties, the main class and the first argument. Element
 * and attribute names come from resources. Malformed XML raises XmlException, and a missing
 * element or attribute raises some other exception for the caller to handle.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WebToolStarter
{
    /// <summary>
    /// JNLP解析
    /// </summary>
    public class JnlpParser
    {
        #region メソッド

        /// <summary>
        /// JNLPに基づき指定してあるJarファイル名を取得する
        /// </summary>
        /// <param name="jnlpString">JNLP文字列</param>
        /// <returns>要求JARファイル名</returns>
        public static string GetJarFileName(string jnlpString)
        {
            string downLoadFile = string.Empty;
            try
            {
                // XMLドキュメントに読み込む
                var doc = XDocument.Parse(jnlpString);

                // jnlp/resources/jarを取得
                string strjnlp = Properties.Resources.JNLP;
                string strjnlp_resources = Properties.Resources.JNLP_RESOURCES;
                string strjnlp_resources_jar = Properties.Resources.JNLP_RESOURCES_JAR;

                // Java起動向けに使用するファイルのみを定義する
                downLoadFile = doc.Element(strjnlp).Elements(strjnlp_resources).Elements(strjnlp_resources_jar).First().Attribute(Properties.Resources.JNLP_HREF).Value;

            }
            catch
            {
                throw;
            }

            // 取得したファイル名を返す
            return downLoadFile;
        }


        /// <summary>
        /// JNLPに基づきプログラム起動パラメータを生成する
        /// </summary>
        /// <param name="jnlpString">JNLP文字列</param>
        /// <param name="runFile">プログラム起動に使用するフルパスのファイル名</param>
        /// <param name="ipAddr">招請向けで使用するサーバーのIPアドレス</param>
        /// <returns>生成したプログラム起動パラメータ引数</returns>
        public static string CreateParameter(string jnlpString, string runFile, string ipAddr)
        {
            string param = string.Empty;

            try
            {
                // XMLドキュメントに読み込む
                var doc = XDocument.Parse(jnlpString);

                var jnlp = doc.Element(Properties.Resources.JNLP);

                // jnlp/resources/propertyを取得
                foreach (XElement xe in jnlp.Element(Properties.Resources.JNLP_RESOURCES).Elements(Properties.Resources.JNLP_RESOURCES_PROPERTY))
                {
                    // 要素1つずつから属性と内容を取得
                    // Java起動向けにパラメータを作成する
                    var name = xe.Attribute(Properties.Resources.JNLP_NAME);
                    var value = xe.Attribute(Properties.Resources.JNLP_VALUE);
                    // A property with exactly this name gets the resolved server address instead
                    // of its own value attribute, which is then not read.
                    if(name.Value == "jnlp.IP ADDRESS" )
                    {
                        // Webツールの招請向けはIPアドレス要求
                        param += " -D" + QuoteArgument(name.Value) + "=" + QuoteArgument(ipAddr);
                    }
                    else
                    {
                        // Each property becomes a system property: name a and value 1 give
                        // -D"a"="1", which the Windows argument parser joins into -Da=1.
                        param += " -D" + QuoteArgument(name.Value) + "=" + QuoteArgument(value.Value);
                    }
                }
                // 引数にjarファイルを加える
                param += " -cp " + QuoteArgument(runFile);

                // application-desc部品
                var appDesc = jnlp.Element(Properties.Resources.JNLP_APPLICATION);

                // 引数に加える
                var mainClass = appDesc.Attribute(Properties.Resources.JNLP_MAINCLASS);
                // The order matters to java: the -D options and -cp come first, then the main
                // class, then the program argument.
                param += " " + QuoteArgument(mainClass.Value);

                // <argument>を取得して引数に加える
                // 現在のWeb Toolには不定の引数は不要であるため、1文だけ取得してそのまま使用する
                var arguments = appDesc.Element(Properties.Resources.JNLP_ARGUMENT);
                // Only the first argument element is used, and its text is passed as one quoted
                // argument even if it contains spaces.
                param += " " + QuoteArgument(arguments.Value);

            }
            catch
            {
                throw;
            }

            // ここまでのすべての引数を付加する
            return param;
        }

        /// <summary>
        /// コマンドライン引数として引用符で囲む
        /// </summary>
        /// <param name="s">値</param>
        /// <returns>引用符で囲んだ値</returns>
        private static string QuoteArgument(string s)
        {
            // 引用符とその直前の \ 、末尾の \ をエスケープする
            var escaped = Regex.Replace(s ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // The first replace doubles any backslashes before a quote and escapes the quote, so
            // a"b becomes a\"b. This one doubles trailing backslashes, so C:\dir\ becomes C:\dir\\
            // and cannot escape the closing quote.
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            // A null value becomes an empty quoted argument.
            return "\"" + escaped + "\"";
        }
        #endregion
    }
}
