namespace WebToolStarter
{
    /// <summary>
    /// Web Tool起動の処理段階
    /// </summary>
    public class SubProcess
    {
        /// <summary>
        /// 実行段階（進捗通知の順）
        /// </summary>
        public enum Stage
        {
            DownloadJNLP,   // JNLP取得開始
            DownloadFile,   // jar取得開始
            ConnectionInfo, // 接続先情報取得
            ParseParameter, // 起動パラメータ生成
            StartProgram,   // Java起動開始
            WaitSuccess     // 待機
        }
    }

    /// <summary>
    /// Webツール起動（JavaAppStarter.JavaStart）の非同期呼出しデリゲート
    /// </summary>
    /// <param name="url">Webツール起動対象JNLPのURL</param>
    /// <param name="localpath">ダウンロードフォルダのパス</param>
    public delegate void JavaStartDelegate(string url, string localpath);
}
