/*
 * Wraps the standard open and save file dialogs so that callers get a full path back as a plain
 * string. Each method sets up a dialog, shows it modally and copies the chosen FileName only on
 * OK. It then disposes the dialog and returns that path, or an empty string if the user cancelled.
 */
using System.IO;
using System.Windows.Forms;

namespace ExcelMaintTool
{
    /// <summary>
    /// 汎用処理クラス
    /// </summary>
    static class GeneralFunctionClass
    {
        /// <summary>
        /// ファイル選択ダイアログを表示し、選択したファイルのフルパスファイル名を返却する処理
        /// （ファイルを開く用）
        /// </summary>
        /// <returns>strFullPathFileName: フルパスファイル名</returns>
        public static string SelectOpeningFileName()
        {
            string strFullPathFileName = string.Empty;

            // オープンファイルダイアログ作成
            OpenFileDialog cOpenFileDialog = new OpenFileDialog();
            cOpenFileDialog.FileName = "";
            // FilterIndex is one-based, so index 1 selects this first filter, which lists .xlsx
            // and .xlsm files.
            cOpenFileDialog.Filter = "Excelファイル|*.xlsx;*.xlsm|すべてのファイル|*.*";
            cOpenFileDialog.FilterIndex = 1;
            cOpenFileDialog.Title = "ファイルを選択してください";
            cOpenFileDialog.RestoreDirectory = true;
            // With these checks the dialog itself refuses a name that does not exist, so a
            // non-empty result names a file that existed when it was chosen.
            cOpenFileDialog.CheckFileExists = true;
            cOpenFileDialog.CheckPathExists = true;

            // オープンファイルダイアログバー表示、OKボタンクリック後の処理
            if (cOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                strFullPathFileName = cOpenFileDialog.FileName;
            }

            // ダイアログを閉じる
            cOpenFileDialog.Dispose();

            return strFullPathFileName;
        }

        /// <summary>
        /// 新規保存ファイル選択ダイアログを表示し、選択したファイルのフルパスファイル名を返却する処理
        /// （ファイルを保存する用）
        /// </summary>
        /// <returns>strFullPathFileName: フルパスファイル名</returns>
        public static string SelectSavingFileName(string strFullPathFileName)
        {
            string strRetFullPathFileName = string.Empty;

            // 保存ファイルダイアログ作成
            SaveFileDialog cSaveFileDialog = new SaveFileDialog();

            // 初期ファイル名を指定する
            if (string.IsNullOrEmpty(strFullPathFileName) == false)
            {
                // The given path is split so that the dialog opens in its folder with its name
                // filled in; for example C:\work\a.log gives the folder C:\work and the name
                // a.log.
                cSaveFileDialog.FileName = Path.GetFileName(strFullPathFileName);
            }
            else
            {
                cSaveFileDialog.FileName = "";
            }

            // 初期フォルダを指定する
            if (string.IsNullOrEmpty(strFullPathFileName) == false)
            {
                cSaveFileDialog.InitialDirectory = Path.GetDirectoryName(strFullPathFileName);
            }
            else
            {
                cSaveFileDialog.InitialDirectory = @"C:\";
            }

            // フィルタを指定する
            cSaveFileDialog.Filter = "ログファイル|*.log|すべてのファイル(*.*)|*.*";
            // FilterIndex 2 preselects all files, so the .log filter is offered but not applied by
            // default.
            cSaveFileDialog.FilterIndex = 2;
            cSaveFileDialog.Title = "保存先を選択してください";
            cSaveFileDialog.RestoreDirectory = true;
            cSaveFileDialog.OverwritePrompt = true;          // 上書きの確認をする
            cSaveFileDialog.CheckPathExists = true;


            // 保存ファイルダイアログ表示、OKボタンクリック後の処理
            if (cSaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                strRetFullPathFileName = cSaveFileDialog.FileName;
            }

            // ダイアログを閉じる
            cSaveFileDialog.Dispose();

            return strRetFullPathFileName;
        }
    }
}
