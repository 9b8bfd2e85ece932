/*
 * Manages the folder that downloaded jar files are saved into. Setup points path at the folder
 * named in resources, creates the folder if needed and deletes the jars in it. JarClear can be
 * called again later to delete them. Until Setup runs, path is empty and JarClear does nothing.
 */
using System;
using System.IO;

namespace WebToolStarter
{
    /// <summary>
    /// JARフォルダマネージャ
    /// </summary>
    public class JarFolderManager
    {
        /// <summary>
        /// パス
        /// </summary>
        public string path { get; private set; }

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public JarFolderManager()
        {
            // パスを初期化する
            path = string.Empty;
        }

        /// <summary>
        /// Setup処理
        /// </summary>
        public string Setup()
        {
            // jarフォルダを作る
            path = Properties.Resources.FILE_DOWNLOAD_FOLDER;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // jarフォルダの中をクリアする
            JarClear();

            return path;
        }

        /// <summary>
        /// jarの全削除
        /// </summary>
        public void JarClear()
        {
            // パスのディレクトリが存在する場合のみ実行
            if (Directory.Exists(path))
            {
                // DirectoryInfo作成
                DirectoryInfo di = new DirectoryInfo(path);

                // DirectoryInfoのファイル分ループ
                foreach (FileInfo fi in di.GetFiles("*" + Properties.Resources.FILE_EXT_JAR))
                {
                    // A file that cannot be deleted is skipped and left behind, and the loop goes
                    // on with the rest.
                    try
                    {
                        // ファイル削除
                        fi.Delete();
                    }
                    catch (Exception)
                    { }
                }
            }
        }
        #endregion
    }
}
