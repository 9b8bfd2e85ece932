/*
 * Combo box whose item list mirrors a History file. LoadHistory fills the items from the file,
 * AddHistory moves the current text to the top, and SaveHistory writes the items back. LoadHistory
 * must run first, because the other two use the History it creates.
 */
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace WebToolStarter
{
    public class HistoryComboBox : ComboBox
    {
        public History URLHistory;

        #region 保存呼び出し

        /// <summary>
        /// 履歴の読込
        /// </summary>
        /// <param name="file">ファイル名</param>
        /// <param name="limit">件数上限</param>
        /// <returns>なし</returns>
        public void LoadHistory(string file, int limit)
        {
            // The History is created only once; a later call reuses the first file name and limit
            // and appends the file's lines to the items again.
            if (URLHistory == null)
            {
                // ファイル名と件数上限をセットしておく
                URLHistory = new History(file, limit);
            }

            // 履歴ファイルの読込
            if (File.Exists(URLHistory.file))
            {
                this.Items.AddRange(URLHistory.LoadHistory().ToArray());

                // 一つ以上履歴がある場合は、一番目を表示しておく
                if (this.Items.Count > 0)
                {
                    this.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 履歴に追加する
        /// </summary>
        /// <returns>なし</returns>
        public void AddHistory()
        {
            // 既存の履歴に、コンボボックスの文字列が存在するもののうち、一番目の項目のインデックス
            var n = this.FindStringExact(this.Text);

            // 一つも一致するのがない場合
            if (n < 0)
            {
                // 先頭項目として挿入する
                this.Items.Insert(0, this.Text);

                // 上限を超えていた場合は超えた分を削除する
                if (this.Items.Count > URLHistory.historyLimit)
                {
                    // Only one item was added, so removing the last one restores the cap; with a
                    // limit of 10 and 10 items, the new text makes 11 and the oldest entry goes.
                    this.Items.RemoveAt(this.Items.Count - 1);
                }
            }
            // 一つ以上一致する場合
            else
            {
                var s = this.Items[n];

                // 見つかった文字列を削除し、前に挿入する
                this.Items.RemoveAt(n);
                this.Items.Insert(0, s);

                this.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 履歴を保存
        /// </summary>
        /// <returns>なし</returns>
        public void SaveHistory()
        {
            // 文字列配列変換
            var ss = Items.Cast<string>().ToArray();

            // 保存
            URLHistory.SaveHistory(ss);
        }
        #endregion
    }
}
