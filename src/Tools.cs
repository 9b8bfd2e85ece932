using System;

namespace WebToolStarter
{
    public class Tools
    {
        #region メソッド

        /// <summary>
        /// パスの末尾に \ を追加
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>末尾に \ を付けたパス</returns>
        public static string AdjustPath(string path)
        {
            // Only a backslash counts, e.g. C:\jar becomes C:\jar\; a null path throws.
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            return path;
        }

        /// <summary>
        /// ユニークファイル名の生成
        /// </summary>
        /// <param name="name">Web Tool JNLPで指定されているファイル名</param>
        /// <param name="ext">拡張子</param>
        /// <returns>一意のファイル名</returns>
        public static string GetUniqueFileName(string name, string ext)
        {
            // 日時とランダム値を合わせて値をユニークにしておく
            Random rnd = new Random();
            // Ticks as 16 hex digits plus one random hex digit, e.g. name a and .jar give a_
            // followed by 17 hex digits and .jar.
            return name + string.Format("_{0:X16}{1:X1}", DateTime.Now.Ticks, rnd.Next(16)) + ext;
        }

        #endregion
    }
}
