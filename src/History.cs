/*
 * Keeps a list of strings in a plain text file, one per line, with an optional cap on how many are
 * kept. LoadHistory reads the file through ReadHistory and trims the list to historyLimit.
 * SaveHistory overwrites the file with at most historyLimit lines. A limit of zero or less means
 * no cap, and the file name must be set before either call.
 */
using System.Collections.Generic;
using System.IO;

namespace WebToolStarter
{
    public class History
    {
        #region フィールド

        /// <summary>
        /// 履歴数上限
        /// </summary>
        public int historyLimit;

        /// <summary>
        /// 履歴ファイル名
        /// </summary>
        public string file = string.Empty;

        #endregion

        #region コンストラクタ

        public History()
        {
        }

        /// <summary>
        /// ファイル指定
        /// </summary>
        /// <param name="file">ファイル名</param>
        public History(string file)
        {
            this.file = file;
        }

        /// <summary>
        /// ファイル・件数指定
        /// </summary>
        /// <param name="file">ファイル名</param>
        /// <param name="limit">件数制限</param>
        public History(string file, int limit)
        {
            this.file = file;
            this.historyLimit = limit;
        }

        #endregion

        #region 保存呼び出し

        /// <summary>
        /// URL履歴ファイルが存在したら履歴を読み込む
        /// </summary>
        /// <returns>読込結果</returns>
        public List<string> LoadHistory()
        {
            // 履歴を取得
            var history_items = new List<string>(ReadHistory());

            // 上限を越えていたら超えた分を取り除く
            if (historyLimit > 0 && history_items.Count > historyLimit)
            {
                // Keeps the first historyLimit lines, so the top of the file wins; with a limit of
                // 10, a 12-line file loses its last 2 lines.
                history_items.RemoveRange(historyLimit, history_items.Count - historyLimit);
            }

            return history_items;
        }

        /// <summary>
        /// 履歴のファイルからの取得
        /// </summary>
        /// <returns>文字列配列</returns>
        private string[] ReadHistory()
        {
            // The file must exist, because StreamReader throws otherwise; HistoryComboBox checks
            // File.Exists before it loads.
            var allLines = string.Empty;

            // 開く
            using (var sr = new StreamReader(this.file))
            {

                // すべての行を読込む
                allLines = sr.ReadToEnd();
                sr.Close();
            }

            // 改行で分割する
            var lines = allLines.Split(
            new string[] { "\n", "\r", "\r\n" },
            System.StringSplitOptions.RemoveEmptyEntries);

            // Any line-ending style works and blank lines disappear, so "a\r\n\r\nb" gives just
            // "a" and "b".
            return lines;
        }

        /// <summary>
        /// 履歴をファイルに書き込む
        /// </summary>
        /// <param name="ss">履歴一覧</param>
        /// <returns>なし</returns>
        public void SaveHistory(string[] ss)
        {
            // StreamWriter replaces the old contents; items are written in array order and the
            // loop stops after historyLimit lines, so the first items are the ones kept.
            var index = 0;

            // 開く
            using (StreamWriter sw = new StreamWriter(this.file))
            {
                // 内容を書き込む
                foreach (string s in ss)
                {
                    // 上限を超えたら終了する
                    if (this.historyLimit > 0 && index >= this.historyLimit)
                    {
                        break;
                    }
                    sw.WriteLine(s);
                    index++;
                }

                sw.Close();
            }
        }
        #endregion
    }
}
