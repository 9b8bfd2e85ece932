/*
 * Main window that starts a Java tool from a JNLP URL. Load creates the JavaAppStarter, subscribes
 * its four callbacks, sets the title, prepares the jar folder and fills the URL history. Start
 * runs JavaStart on a thread-pool thread through the delegate's BeginInvoke, and the button acts
 * as Cancel while javaStarting is set. The callbacks arrive on the worker thread and re-post
 * themselves to the UI thread; the error, success and abort callbacks each clear javaStarting.
 * Closing aborts any run and waits for it, deletes the jars and saves the history.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;

namespace WebToolStarter
{
    /// <summary>
    ///   フォーム
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Cap passed to the History, used when loading and saving the file and when AddHistory
        /// trims the list.
        /// </summary>
        private const int HISTORY_URL_LIMIT = 10;

        /// <summary>
        /// Javaアプリ制御
        /// </summary>
        JavaAppStarter wt;

        /// <summary>
        /// バージョン情報
        /// </summary>
        private FileVersionInfo fileVersionInfo;

        /// <summary>
        /// jarフォルダマネージャ
        /// </summary>
        JarFolderManager jfm;

        /// <summary>
        /// 縦サイズ
        /// </summary>
        int formHeight;

        /// <summary>
        /// Javaアプリ実行中かどうか
        /// </summary>
        bool javaStarting;

        /// <summary>
        /// 非同期呼出しデリゲート
        /// </summary>
        JavaStartDelegate js;

        /// <summary>
        /// 非同期呼出し結果
        /// </summary>
        IAsyncResult jsar;


        /// <summary>
        /// 初期化
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// フォームロード時処理
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            // Collapsed height, taken before the log panel is ever shown; labelURL_DoubleClick
            // adds the panel's height to it or goes back to it.
            formHeight = this.Height;
            this.AcceptButton = this.buttonStart;

            javaStarting = false;

            // Javaアプリ制御
            wt = new JavaAppStarter();
            wt.cbError += new Action<string>(JavaStartError);
            wt.cbProgress += new Action<int, string>(JavaStartProgress);
            wt.cbSuccess += new Action(JavaStartSuccess);
            wt.cbAbort += new Action(JavaStartAbort);

            // バージョン情報
            string WindowTitle = "Web Tool Starter";
            string WindowTitleFile = "Version.txt";
            Encoding WindowTitleEncoding = Encoding.GetEncoding("shift_jis");
            try
            {
                // Uses the first line of Version.txt from character 15 on. A missing or empty
                // file, or a first line shorter than 15 characters, throws, and the default title
                // is kept.
                var WindowTitleLine = File.ReadAllLines(WindowTitleFile, WindowTitleEncoding)[0];
                WindowTitle = WindowTitleLine.Substring(15);
            }
            catch (Exception)
            {
                WindowTitle = "Web Tool Starter";
            }

            // Assemblyオブジェクト取得
            Assembly myAssembly = Assembly.GetExecutingAssembly();

            // バージョン情報
            fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(myAssembly.Location);

            // タイトルに埋め込む
            this.Text = WindowTitle;

            // jarフォルダマネージャ
            jfm = new JarFolderManager();
            // Setup also deletes jars left from earlier runs and sets jfm.path, which Start passes
            // to JavaStart.
            jfm.Setup();

            // URL履歴
            this.comboBoxURL.LoadHistory(Properties.Resources.FILE_HISTORY_URL_FILE, HISTORY_URL_LIMIT);

            // 進捗バー
            progress.Style = ProgressBarStyle.Blocks;
            progress.Minimum = 0;
            // The bar moves one block per stage notification; PerformStep stops at Maximum instead
            // of going past it.
            progress.Maximum = 5;
            progress.Step = 1;
            progress.Value = 0;

            // 入力コントロールをすべて有効にする
            control_enabled(false);
        }

        /// <summary>
        /// フォームShow時処理
        /// </summary>
        private void frmMain_Shown(object sender, System.EventArgs e)
        {
            // カーソル末尾へ
            this.comboBoxURL.SelectionStart = this.comboBoxURL.Text.Length;
            this.comboBoxURL.SelectionLength = 0;
        }

        /// <summary>
        /// フォームクローズ時処理
        /// </summary>
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (wt != null)
            {
                // js stays set once any run has started; if that run has already finished,
                // IsCompleted is true and the loop ends at once.
                if (js != null)
                {
                    wt.JavaStartAbort();
                    // Waits in 100 ms slices until JavaStart has returned, before the handlers are
                    // detached and the jar folder is cleared.
                    while(!jsar.IsCompleted)
                    {
                        jsar.AsyncWaitHandle.WaitOne (100, false);
                    }
                }

                // 各メソッドのイベントハンドラを削除
                wt.cbError -= new Action<string>(JavaStartError);
                // A new delegate for the same method and target equals the one added in Load, so
                // -= removes it.
                wt.cbProgress -= new Action<int, string>(JavaStartProgress);
                wt.cbSuccess -= new Action(JavaStartSuccess);
                wt.cbAbort -= new Action(JavaStartAbort);
            }

            // jarのクリア
            if (jfm != null)
            {
                // The run has ended by this point, so its jar can be deleted; JarClear skips any
                // file it cannot remove.
                jfm.JarClear();
            }

            // The history is written only when the user closed the window, not on Windows shutdown
            // or on Application.Exit from the exception handler.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // URL履歴
                this.comboBoxURL.SaveHistory();
            }
        }

        #region コントロール

        /// <summary>
        /// コントロールのON/OFF
        /// </summary>
        /// <param name="b">TRUEで進捗バー</param>
        /// <returns>なし</returns>
        private void control_enabled(bool b)
        {
            // 進捗バー
            this.progress.Visible = b;
            // Passing true switches to running mode: the progress bar is shown, the URL box is
            // locked and the button shows JOIN_CANCEL. Passing false reverses all of these.
            this.progress.Enabled = b;

            // URLコンボボックス
            this.comboBoxURL.Enabled = !b;

            // 実行ボタン
            this.buttonStart.Text = (b) ? Properties.Resources.JOIN_CANCEL : Properties.Resources.JOIN_START;
            this.buttonStart.BackColor = (b) ? Color.MistyRose : SystemColors.Control;
        }

        /// <summary>
        /// ログ領域の表示・非表示
        /// </summary>
        /// <param name="sender">イベント発生元項目</param>
        /// <param name="e">Clickイベント引数</param>
        private void labelURL_DoubleClick(object sender, EventArgs e)
        {
            // パネルの表示非表示
            this.panelLog.Visible = !this.panelLog.Visible;

            // 縦のサイズ変更
            this.Height = (this.panelLog.Visible == true) ? this.formHeight + this.panelLog.Height : this.formHeight;
        }

        #endregion

        #region 処理メイン

        /// <summary>
        /// 起動メイン処理
        /// </summary>
        /// <param name="sender">イベント発生元項目</param>
        /// <param name="e">Clickイベント引数</param>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            // While a run is in progress the same button cancels it; only the error, success or
            // abort callback clears javaStarting.
            if (javaStarting == true)
            {
                wt.JavaStartAbort();
                return;
            }

            // 進捗バーの初期化
            progress.Value = 0;

            // バー表示なのでコントロール無効
            control_enabled(true);
            // Called directly on the UI thread with a null message, which clears the log and moves
            // the bar one step before the worker starts.
            JavaStartProgress((int)SubProcess.Stage.DownloadJNLP, null);

            // 起動フラグ有効に
            javaStarting = true;

            // URLの取得
            var url = comboBoxURL.Text;

            // 起動
            js = new JavaStartDelegate(wt.JavaStart);
            // The delegate's BeginInvoke runs JavaStart on a thread-pool thread; jsar is kept so
            // that closing can wait for it.
            jsar = js.BeginInvoke(url, jfm.path, null, null);
        }

        /// <summary>
        /// 処理進捗通知受信
        /// </summary>
        /// <param name="stg">実行段階</param>
        /// <param name="message">追加情報</param>
        /// <returns>なし</returns>
        private void JavaStartProgress(int stg, string message)
        {
            // 他のスレッドからの呼出に対応
            if (this.InvokeRequired)
            {
                // BeginInvoke posts the call to the UI thread and returns at once, so the worker
                // does not wait for the form.
                this.BeginInvoke(new Action<int, string>(JavaStartProgress), stg, message);
                return;
            }

            // 進捗
            switch ((SubProcess.Stage)stg)
            {
                // JNLP取得開始
                // jar取得開始
                case SubProcess.Stage.DownloadJNLP:
                // For DownloadFile the message is the whole JNLP text, so the log shows the
                // downloaded descriptor.
                case SubProcess.Stage.DownloadFile:
                    // ログ表示を初期化し、進捗を表示する 
                    this.textBoxLog.Text = message;
                    break;
                // 接続先情報取得
                // 起動パラメータ生成
                case SubProcess.Stage.ConnectionInfo:
                // ConnectionInfo passes null, which appends nothing; ParseParameter appends the
                // connecting address.
                case SubProcess.Stage.ParseParameter:
                    // ログ表示へ進捗を表示する
                    this.textBoxLog.Text += message;
                    break;
                // Java起動開始
                case SubProcess.Stage.StartProgram:
                    break;
                // 待機
                case SubProcess.Stage.WaitSuccess:
                    break;
            }

            // 進捗バーの進捗を反映させる
            progress.PerformStep();
        }

        /// <summary>
        /// 実行エラー通知受信
        /// </summary>
        /// <param name="Message">エラーメッセージ</param>
        /// <returns>なし</returns>
        private void JavaStartError(string Message)
        {
            // 他のスレッドからの呼出に対応
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(JavaStartError), Message);
                return;
            }

            // The message box is modal, so the controls are reset only after it is closed.
            MessageBox.Show(Message, Properties.Resources.ERR_HEAD, MessageBoxButtons.OK, MessageBoxIcon.Error);
            control_enabled(false);
            javaStarting = false;
        }

        /// <summary>
        /// 実行成功通知受信
        /// </summary>
        /// <returns>なし</returns>
        private void JavaStartSuccess()
        {
            // 他のスレッドからの呼出に対応
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(JavaStartSuccess));
                return;
            }

            // URL履歴に追加して保存
            this.comboBoxURL.AddHistory();

            // The started URL is now at the top of the list; the history file itself is written
            // only when the form closes.
            control_enabled(false);
            javaStarting = false;
        }

        /// <summary>
        /// 実行中止通知受信
        /// </summary>
        /// <returns>なし</returns>
        private void JavaStartAbort()
        {
            // 他のスレッドからの呼出に対応
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(JavaStartAbort));
                return;
            }

            control_enabled(false);
            javaStarting = false;
        }
        #endregion
    }
}
