/*
 * Entry point that allows one running copy per executable. If another process with the same name
 * and main module path exists, its window is restored and brought forward and this process ends;
 * otherwise the main form runs. An unhandled exception on the UI thread shows an error box and
 * then exits the application.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Windows.Forms;

namespace WebToolStarter
{
    /// <summary>
    /// プログラム
    /// </summary>
    static class Program
    {
        // 外部プログラム
        // WIN32API:IsIconic
        [DllImport("user32.dll")]
        #pragma warning disable CA1401 // P/Invokeは相互運用機能に対して表示されます
        private static extern bool IsIconic(IntPtr hWnd);

        // WIN32API:ShowWindowAsync
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        // WIN32API:SetForegroundWindow
        [DllImport("USER32.DLL")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        #pragma warning restore CA1401 // P/Invokeは相互運用機能に対して表示されます

        // 定数
        private const int SW_RESTORE = 9; // アイコンから通常サイズへ復元

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // ハンドルされていない例外処理
            Application.ThreadException += (sender, e) =>
            {
                try
                {
                    // Showing the box inside try makes sure Application.Exit in finally runs even
                    // if showing it throws.
                    MessageBox.Show(Properties.Resources.ERR_OTHER + e.Exception.Message + Properties.Resources.ERR_OTHER_E, Properties.Resources.ERR_HEAD, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Application.Exit();
                }
            };

            // 多重立ち上げチェック
            var hRunningFormMain = GetPreviousProcess();
            // Returning from Main without calling Application.Run ends this second instance right
            // after the window switch.
            if (hRunningFormMain != null)
            {
                // 二重起動しているのならば、先にいる立ち上がっているプログラムに処理を移譲してアクティブにする
                WakeupWindow(hRunningFormMain.MainWindowHandle);
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain());
            }
        }

        /// <summary>
        /// 立ち上がっているプログラムの前面化
        /// </summary>
        /// <param name="hWnd">立ち上がっているプロセスのハンドル</param>
        /// <returns>なし</returns>
        public static void WakeupWindow(IntPtr hWnd)
        {
            // A minimized window is restored first, because SetForegroundWindow alone does not
            // restore it.
            if (IsIconic(hWnd))
            {
                ShowWindowAsync(hWnd, SW_RESTORE);
            }
            
            // アクティブにする
            SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// 立ち上がっているプロセスがあるか
        /// </summary>
        /// <returns>いなければnull。プロセスのハンドル</returns>
        public static Process GetPreviousProcess()
        {
            // 自身のプロセスを取得
            var current = Process.GetCurrentProcess();

            // 自身と同じ名前の実行中プロセスから
            foreach (var process in Process.GetProcessesByName(current.ProcessName))
            {
                // 自身のプロセスIDは除外して
                // 同じ実行ファイルが起動しているプロセスを探す
                try
                {
                    // The process name alone is not enough: the main module paths must also match,
                    // compared ignoring case, and the current process is skipped by id.
                    if (process.Id != current.Id
                        && String.Compare(process.MainModule.FileName,
                                       current.MainModule.FileName, true) == 0)
                    {
                        // 自分以外のプロセス
                        return process;
                    }
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // 他ユーザーやビット数の異なるプロセスは参照できないため除外
                }
            }

            // 自分以外にプロセスが起動していない場合
            return null;
        }
    }
}
