/*
 * Downloads a JNLP descriptor from a URL, fetches the first jar it names, resolves the server's
 * address, builds a java command line and starts the bundled Java runtime. JavaStart runs these
 * steps in order on the caller's thread and reports through the cbProgress, cbSuccess, cbError and
 * cbAbort events. JavaStartAbort may be called from another thread; it sets AbortEvent and aborts
 * whatever request webreq holds. Each network helper keeps its live request in webreq and clears
 * it in finally, so between steps only the AbortEvent checks can stop the run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;

namespace WebToolStarter
{
    /// <summary>
    /// Web Tool起動
    /// </summary>
    public class JavaAppStarter
    {
        // 定数
        const int TIMEOUT = 30; // Timeout値（秒）
        /// <summary>
        /// Read relative to the current directory; if it is missing, AppConfig returns an empty
        /// string and the timeout falls back to TIMEOUT.
        /// </summary>
        const string CONFIG_FILE = "config.txt";
        /// <summary>
        /// Relative path of the bundled runtime that StartJavaApp launches.
        /// </summary>
        const string JAVA_EXE = @"jre\bin\java.exe";
        /// <summary>
        /// Connection timeout in milliseconds once the constructor has run; every WebRequest
        /// created here uses it.
        /// </summary>
        int timeout;

        const int WAIT_COMPLETE_START = 3000;

        // コールバックイベント
        public event Action<string> cbError;            // エラー通知(string:エラーメッセージ)

        public event Action<int, string> cbProgress;    // 進捗状況通知
        public event Action cbSuccess;                  // 成功通知
        public event Action cbAbort;                    // 中止通知

        // WRモジュールのグローバルパラメータ
        private AutoResetEvent AbortEvent;
        /// <summary>
        /// The request in progress, shared by the worker thread and JavaStartAbort; it is null when
        /// no request is live.
        /// </summary>
        private WebRequest webreq = null;

        // セキュリティプロトコル
        const int TLS11 = 768;    // TLS 1.1
        const int TLS12 = 3072;   // TLS 1.2
        const string SecureHTTP = "https";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public JavaAppStarter()
        {
            // スレッド実行制御
            AbortEvent = new AutoResetEvent(false);

            // Config情報取得
            if (!Int32.TryParse(AppConfig.GetConnectTimeout(CONFIG_FILE), out timeout))
            {
                // Timeout値（秒）
                timeout = TIMEOUT;
            }
            // Converts seconds to the milliseconds WebRequest.Timeout expects: a config value of
            // 10 gives 10000, and a missing or unparsable value gives 30 * 1000 = 30000.
            timeout = timeout * 1000;

        }

        #region 実処理

        /// <summary>
        /// Webツール起動
        /// </summary>
        /// <param name="url">Webツール起動対象JNLPのURL</param>
        /// <param name="localpath">ダウンロードフォルダのパス</param>
        /// <returns>なし</returns>
        public void JavaStart(String url, String localpath)
        {
            try
            {
                // キャンセルフラグクリア
                AbortEvent.Reset();

                // JNLPダウンロード
                var jnlp = DownloadJNLP(url);
                // WaitOne(0) polls without blocking; on an AutoResetEvent a true result also
                // resets the event.
                if (AbortEvent.WaitOne(0) == true)
                {
                    cbAbort?.Invoke();
                    return;
                }

                // jarダウンロードファイル名生成
                cbProgress?.Invoke((int)SubProcess.Stage.DownloadFile, jnlp); // 進捗表示を更新

                // JNLPファイル解析(サーバー上のファイル名)
                String downlodFile = JnlpParser.GetJarFileName(jnlp);

                // ユニークファイル名を例により生成するとともに、保管パスを付与
                string SaveFileName = Tools.GetUniqueFileName(Path.GetFileNameWithoutExtension(downlodFile), Path.GetExtension(downlodFile));
                // The saved name joins the jar's base name, a tick count and a random hex digit,
                // so separate runs normally write to different files; AdjustPath makes sure a
                // backslash separates folder and name.
                String saveFile = Tools.AdjustPath(localpath) + SaveFileName; //ローカルに保存するファイル名

                // jarダウンロード
                DownloadFile(url, downlodFile, saveFile); // jarファイル取得

                if (AbortEvent.WaitOne(0) == true)
                {
                    cbAbort?.Invoke();
                    return;
                }

                // プログラム起動準備開始
                cbProgress?.Invoke((int)SubProcess.Stage.ConnectionInfo, null);   // 進捗表示を更新

                // 招待直通スタートパラメータ向け接続情報取得
                var ipAddress = GetAddressByUrl(url);
                // Shows the resolved address in the log; the same address replaces the jnlp.IP
                // ADDRESS property in CreateParameter.
                cbProgress?.Invoke((int)SubProcess.Stage.ParseParameter, 
                                    "Connecting Address : " + ipAddress); // 進捗表示を更新

                // プログラム起動準備
                String param = JnlpParser.CreateParameter(jnlp, saveFile, ipAddress); // 起動用パラメータ生成

                if (AbortEvent.WaitOne(0) == true)
                {
                    cbAbort?.Invoke();
                    return;
                }

                // プログラム起動
                cbProgress?.Invoke((int)SubProcess.Stage.StartProgram, null);   // 進捗表示を更新
                StartJavaApp(param);

                // 起動成功
                cbProgress?.Invoke((int)SubProcess.Stage.WaitSuccess, null);   // 進捗表示を更新
                Thread.Sleep(WAIT_COMPLETE_START); // 起動に時間がかかる場合に続けて実行すると、うまく起動しない可能性があるので、完了通知前に少し待つ
                cbSuccess?.Invoke();
            }
            catch (WebException we)
            {
                // 中止
                if (we.Status == WebExceptionStatus.RequestCanceled)
                {
                    // Calling Abort() on the live request surfaces here as RequestCanceled, so a
                    // cancel during a download is reported as an abort, not as an error.
                    cbAbort?.Invoke();
                }
                else
                {
                    // Any other status is turned into a user message by GetWebErrorMessage.
                    cbError?.Invoke(GetWebErrorMessage(we)); // エラーメッセージ表示
                }
            }
            catch (NotSupportedException ex)
            {
                // 接続不可でSecurityProtocolTypeの値によるエラー
                if (AbortEvent.WaitOne(0) == true)
                {
                    // As in each handler below, a pending abort takes priority over the error,
                    // because cancelling partway through a step can surface as any exception type.
                    cbAbort?.Invoke();
                    return;
                }

                // Setting ServicePointManager.SecurityProtocol to a value the runtime cannot use
                // throws NotSupportedException from the property setter. A TargetSite name
                // containing SecurityProtocol therefore points to the TLS setup in SecureSetting.
                var mb = ex.TargetSite;
                if ((mb != null) && (mb.Name.IndexOf("SecurityProtocol") >= 0))
                {
                    // 未対応サーバ
                    cbError?.Invoke(Properties.Resources.ERR_SYSTEM_NOT_SUPPORTED); // エラーメッセージ表示
                }
                else
                {
                    var errormessage = Properties.Resources.ERR_OTHER + ex.Message + Properties.Resources.ERR_OTHER_E;
                    cbError?.Invoke(errormessage); // エラーメッセージ表示
                }
            }
            catch (UriFormatException)
            {
                // 中止
                if (AbortEvent.WaitOne(0) == true)
                {
                    cbAbort?.Invoke();
                    return;
                }

                // URLフォーマットエラー
                cbError?.Invoke(Properties.Resources.ERR_URL_FORMAT); // エラーメッセージ表示
            }
            catch (XmlException)
            {
                // 中止
                if (AbortEvent.WaitOne(0) == true)
                {
                    // A JNLP that is not well-formed XML raises XmlException from XDocument.Parse;
                    // unless the run was cancelled, it is reported as an unsupported product.
                    cbAbort?.Invoke();
                    return;
                }
                // 特定製品向けと判定し、処理中止
                cbError?.Invoke(Properties.Resources.ERR_PRODUCTS_NOT_SUPPORTED); // エラーメッセージ表示
            }
            catch (Exception ex)
            {
                // 中止
                if (AbortEvent.WaitOne(0) == true)
                {
                    cbAbort?.Invoke();
                    return;
                }
                var errormessage = Properties.Resources.ERR_OTHER + ex.Message + Properties.Resources.ERR_OTHER_E;
                cbError?.Invoke(errormessage); // エラーメッセージ表示
            }
        }

        /// <summary>
        /// Maps a WebException status to a user message; any status not listed gets the generic
        /// message, with the exception text placed between ERR_OTHER and ERR_OTHER_E.
        /// </summary>
        private string GetWebErrorMessage(WebException we)
        {
            string strMessage;

            switch (we.Status)
            {
                case WebExceptionStatus.ProtocolError:
                    // A protocol error carries the HTTP response: status 403 gets the access-limit
                    // message, and any other status code gets the not-found message.
                    if (((HttpWebResponse)we.Response).StatusCode == HttpStatusCode.Forbidden)
                        strMessage = Properties.Resources.ERR_CONNECT_ACCESSLIMIT;
                    else
                        strMessage = Properties.Resources.ERR_CONNECT_NOTFOUND;
                    break;

                case WebExceptionStatus.Timeout:
                    strMessage = Properties.Resources.ERR_TIMEOUT;
                    break;
                case WebExceptionStatus.ConnectFailure:
                    strMessage = Properties.Resources.ERR_CONNECT_CANTCONNECT;
                    break;
                case WebExceptionStatus.NameResolutionFailure:
                    strMessage = Properties.Resources.ERR_DNS;
                    break;
                // SendFailure and ServerProtocolViolation both get the port-number message.
                case WebExceptionStatus.SendFailure:
                    strMessage = Properties.Resources.ERR_PORTNUM;
                    break;
                case WebExceptionStatus.ServerProtocolViolation:
                    strMessage = Properties.Resources.ERR_PORTNUM;
                    break;
                case WebExceptionStatus.SecureChannelFailure:
                    strMessage = Properties.Resources.ERR_TLSVER;
                    break;
                default:
                    strMessage = Properties.Resources.ERR_OTHER + we.Message + Properties.Resources.ERR_OTHER_E;
                    break;
            }

            return strMessage;
        }


        /// <summary>
        /// プログラム中断
        /// </summary>
        /// <returns>なし</returns>
        public void JavaStartAbort()
        {
            // Setting the event first lets JavaStart stop at its next check, even when no request
            // is live right now.
            AbortEvent.Set();
            var req = webreq; // 作業スレッドがnullにしても参照が変わらないよう控える
            if (req != null)
            {
                req.Abort();
            }
        }

        /// <summary>
        /// JNLPファイルをダウンロード
        /// </summary>
        /// <param name="url">JNLPファイルを取得するURL</param>
        /// <returns>取得して得られたJNLP文字列</returns>
        private string DownloadJNLP(String url)
        {
            string jnlpString = string.Empty;
            WebResponse res = null;
            try
            {
                // Reconfigures the process-wide ServicePointManager for this URL's scheme before
                // the request is created.
                SecureSetting(url);

                // A request left from an earlier step is aborted before webreq is replaced, so
                // JavaStartAbort acts on the current request.
                if (webreq != null)
                {
                    webreq.Abort();
                }
                webreq = null;

                webreq = WebRequest.Create(url);
                webreq.Timeout = timeout;
                res = webreq.GetResponse();
                using (var st = res.GetResponseStream())
                {
                    using (var sr = new StreamReader(st, Encoding.UTF8))
                    {
                        // The JNLP body is decoded as UTF-8, whatever charset the response
                        // declares.
                        jnlpString = sr.ReadToEnd();
                        sr.Close();
                        st.Close();
                    }
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs after success and after failure, so once this method returns webreq is null
                // and JavaStartAbort has no request to abort.
                if (res != null)
                {
                    res.Close();
                }
                if (webreq != null)
                {
                    webreq.Abort();
                }
                webreq = null;

            }

            return jnlpString;
        }

        /// <summary>
        /// jarファイルを保存する
        /// </summary>
        /// <param name="url">JNLPを取得したURL</param>
        /// <param name="downLoadFile">jarファイル名</param>
        /// <param name="SaveFile">保存先ファイル名</param>
        /// <returns>なし</returns>
        private void DownloadFile(String url, String downLoadFile, String SaveFile)
        {
            //URL取得
            var baseUri = new System.Uri(url);
            var jarUri = new System.Uri(baseUri, downLoadFile);
            // SecureSetting receives the resolved jar URL, so the jar download is set up for its
            // own scheme, which may differ from the JNLP's.
            url = jarUri.OriginalString;
            WebResponse res = null;
            try
            {
                SecureSetting(url);

                if (webreq != null)
                {
                    webreq.Abort();
                }
                webreq = null;

                webreq = WebRequest.Create(url);
                webreq.Timeout = timeout;
                res = webreq.GetResponse();
                using (var resStrem = res.GetResponseStream())
                {
                    // FileMode.Create truncates any existing file with the same name.
                    using (var fs = new FileStream(SaveFile, FileMode.Create, FileAccess.Write))
                    {
                        byte[] readBytes;
                        int readSize;

                        // 読み込みサイズは特に変えない
                        readBytes = new byte[4096];
                        // Copies in 4096-byte chunks until Read returns 0 at the end of the
                        // stream; each Write uses readSize, because a read can return fewer bytes
                        // than the buffer holds.
                        while (true)
                        {                            
                            // webストリームから読み込む
                            readSize = resStrem.Read(readBytes, 0, readBytes.Length);

                            // 0まで読み込んだらダウンロードを終了する
                            if (readSize == 0)
                            {
                                break;
                            }

                            // ファイル出力する
                            fs.Write(readBytes, 0, readSize);
                        }

                        // 終了
                        fs.Close();
                        resStrem.Close();
                    }
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                if (res != null)
                {
                    res.Close();
                }
                if (webreq != null)
                {
                    webreq.Abort();
                }
                webreq = null;
            }
        }

        /// <summary>
        /// 接続先のURLからIPアドレス生成
        /// </summary>
        /// <param name="url">URL</param>
        /// <returns>取得して得られたIPアドレス</returns>
        private string GetAddressByUrl(string url)
        {
            // Any failure here, including an empty address list, is rethrown as a
            // NameResolutionFailure WebException, which JavaStart turns into the DNS error
            // message.
            try
            {
                if (webreq != null)
                {
                    webreq.Abort();
                }
                webreq = null;

                // The request is created only to get a parsed RequestUri; this method does not
                // send it.
                webreq = WebRequest.Create(url);
                // Takes the first address DNS returns for the host; a host that is already an IP
                // address resolves to itself.
                return System.Net.Dns.GetHostAddresses(webreq.RequestUri.DnsSafeHost)[0].ToString();
            }
            catch
            {
                //名前解決でエラーは、DNSのエラー
                throw new System.Net.WebException("NameResolutionFailure.", WebExceptionStatus.NameResolutionFailure);
            }
            finally
            {
                // リソース開放
                if (webreq != null)
                {
                    webreq.Abort();
                }
                webreq = null;
            }
        }

        /// <summary>
        /// 通信プロトコルセキュリティ設定
        /// </summary>
        /// <param name="uri">確認するURI</param>
        /// <returns>なし</returns>
        private void SecureSetting(string uri)
        {
            // サーバ証明書の妥当性チェックのコールバックを作成する
            ServicePointManager.ServerCertificateValidationCallback =
                delegate(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                {
                    // A server certificate is accepted only when no SSL policy errors are
                    // reported; the handler is reassigned on every call and applies to the whole
                    // process.
                    return sslPolicyErrors == SslPolicyErrors.None;
                };

            if (new Uri(uri).Scheme.Equals(SecureHTTP))
            {
                // TLS 1.1 と TLS 1.2 を有効にしておく
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11| SecurityProtocolType.Tls12;
            }
            else
            {
                // OSの既定値（SystemDefault）
                ServicePointManager.SecurityProtocol = default(SecurityProtocolType);
            }
        }

        /// <summary>
        /// Javaプログラム起動
        /// </summary>
        /// <param name="param">プログラム起動用パラメータ</param>
        /// <returns>なし</returns>
        private void StartJavaApp(string param)
        {
            // Disposing the Process only releases its handle; the started java process keeps
            // running after this method returns.
            using (var p = new Process())
            {
                p.StartInfo.FileName = JAVA_EXE;
                p.StartInfo.Arguments = param;
                p.StartInfo.CreateNoWindow = true;
                // Java starts without a console window; the argument string from CreateParameter
                // is already quoted.
                p.StartInfo.UseShellExecute = false;
                p.Start();
            }
        }
        #endregion
    }
}
