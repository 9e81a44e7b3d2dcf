/*
 * Opens a spreadsheet package for reading and writing and, on a background task, lists, unhides or
 * deletes three kinds of items in it: cell formulas, defined names and data validation rules.
 * Items are picked by a regular expression or by item numbers taken from an earlier listing. The
 * caller must register the progress, list-view and log callbacks before OpenExcelBook, then call a
 * Handle method; that method starts a Task which walks the workbook, reports through the callbacks
 * and edits the open document in place. While m_Task is set, a further Handle call returns without
 * doing anything; m_TokenSource lets Interrupt stop the walk, and m_ReTaskTerminated is signalled
 * when the task body ends. Edits reach the file only through SaveExcelBook, and helpers expand
 * shared formulas to per-cell text, rewrite external workbook numbers as file names and keep the
 * calculation chain in step with removed formula cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Text.RegularExpressions;
using System.IO.Packaging;

namespace ExcelMaintTool
{
    /// <summary>
    /// Excel操作クラス
    /// </summary>
    internal class ExcelOperationClass
    {
        /// <summary>
        /// 戻り値定数
        /// </summary>
        public enum EnumReturnCode
        {
            /// <summary>
            /// Result codes of the open, save and close methods. The numbers in the trailing
            /// comments are the implicit values 0 to 10 given by declaration order, so inserting a
            /// member in the middle renumbers every later one. The Handle methods only ever pass
            /// Success to CallbackProcessCompleted.
            /// </summary>
            Success,                                    // 0:成功
            VariableNull,                               // 1:変数がNull
            InvalidFileName,                            // 2:ファイル名が不正
            CanNotOpenFile,                             // 3:ファイルを開けない
            CanNotCloseFile,                            // 4:ファイルを閉じれない
            InvalidCallbackProgress,                    // 5:進行状況コールバック不 不正
            InvalidCallbackListViewItems,               // 6:表示アイテムコールバック 不正
            InvalidCallbackProcessMessage,              // 7:処理メッセージコールバック 不正
            SpreadsheetDocumentNull,                    // 8:SpreadsheetDocumentNull
            AnotherTaskRunning,                         // 9:タスクが動作中
            CanNotSaveFile                              // 10:ファイルを保存できない
        }

        /// <summary>
        /// Tells which workbook item a run deals with. It is passed back through every callback, so
        /// the receiver can tell formula, defined-name and data-validation rows apart.
        /// </summary>
        public enum EnumKind
        {
            Formulas,                                   // 数式
            Named,                                      // 名前の定義
            Validate                                    // データの入力規則
        }

        /// <summary>
        /// What a run does with matching items. TaskFormulas and the two validation walkers act on
        /// List, RemoveRegularExpressions and RemoveSelectedItems, and TaskNamed also acts on the
        /// two UnHidden modes. Under any other mode an item is still counted and reported to the
        /// progress callback, but nothing else happens to it.
        /// </summary>
        public enum EnumProceedMode
        {
            None,                                       // なし
            List,                                       // 表示
            UnHiddenRegularExpressions,                 // 正規表現で表示
            UnHiddenSelectedItems,                      // 選択項目で表示
            RemoveRegularExpressions,                   // 正規表現で削除
            RemoveSelectedItems                         // 選択項目で削除
        }

        /// <summary>
        /// Chooses which field of a validation rule the regular expression is tested against: the
        /// first formula, the second formula or the displayed operator label. With None the walkers
        /// assign no new match text for the rule.
        /// </summary>
        public enum EnumValidateMatchItem
        {
            None,                                       // なし
            Formulas1,                                  // 正規表表現マッチ項目 Formulas1
            Formulas2,                                  // 正規表表現マッチ項目 Formulas2
            Operator                                    // 正規表現マッチ項目 Operator
        }

        /// <summary>
        /// Lengths of the string arrays handed to CallbackListViewItems for each kind. Formula rows
        /// hold number, action, sheet, cell, formula type and formula. Name rows hold number,
        /// action, display state, name and reference. Validation rows hold number, action, sheet,
        /// range, type, operator and two formulas. Changing a row layout means changing the
        /// matching count here.
        /// </summary>
        public const int ELEMENT_NUMBER_FORMULAS        = 6;        // 数式の項目数
        public const int ELEMENT_NUMBER_NAMED           = 5;        // 名前の定義の項目数
        public const int ELEMENT_NUMBER_VALIDATE        = 8;        // 入力規則の項目数

        /// <summary>
        /// Texts for log lines. Messages are built as "[tag] text", where the tag is
        /// MSG_LOG_SUCCESS or MSG_LOG_ERROR. Detail lines for a failed removal read "[Error] -&gt;
        /// Label= value".
        /// </summary>
        public const string MSG_LOG_FORMULAS            = "Formulas";
        public const string MSG_LOG_NAMED               = "Named";
        public const string MSG_LOG_VALIDATE            = "Validate";
        public const string MSG_LOG_SUCCESS             = "Success";
        public const string MSG_LOG_ERROR               = "Error";
        public const string MSG_LOG_DEBUG               = "Debug";
        public const string MSG_LOG_PROCESS_START       = "処理を開始しました。";
        public const string MSG_LOG_PROCESS_END         = "処理を終了しました。";
        public const string MSG_LOG_REMOVE_SUCCESS      = "削除しました。";
        public const string MSG_LOG_REMOVE_ERROR        = "削除に失敗しました。";
        public const string MSG_LOG_SAVE_SUCCESS        = "保存しました。";
        public const string MSG_LOG_SAVE_ERROR          = "保存できませんでした。";
        public const string MSG_LOG_INVALID_SELECTED_ITEM = "選択項目が正しくありません。";

        /// <summary>
        /// Second column of formula rows: listed, removed, or removal failed.
        /// </summary>
        public const string FORMULAS_LIST_SUCCESS               = "一覧";
        public const string FORMULAS_REMOVE_SUCCESS             = "削除";
        public const string FORMULAS_REMOVE_ERROR               = "失敗";
        /// <summary>
        /// Put into a rebuilt shared formula in place of a cell reference that could not be parsed,
        /// so the failure shows in the formula text instead of stopping the run.
        /// </summary>
        public const string FORMULAS_GET_SHARED_FORMULA_ERROR   = "FailSharedFormula";

        public const string NAMED_LIST_SUCCESS                  = "一覧";
        public const string NAMED_UNHIDDEN_SUCCESS              = "一覧";
        public const string NAMED_UNHIDDEN_ERROR                = "削除";
        public const string NAMED_REMOVE_SUCCESS                = "削除";
        public const string NAMED_REMOVE_ERROR                  = "失敗";
        /// <summary>
        /// Display-state column of name rows. A name with no hidden attribute, or with hidden set
        /// to false, is shown as visible.
        /// </summary>
        public const string NAMED_DISPLAY_SHOW                  = "表示";
        public const string NAMED_DISPLAY_HIDE                  = "非表示";

        public const string VALIDATE_LIST_SUCCESS               = "一覧";
        public const string VALIDATE_REMOVE_SUCCESS             = "削除";
        public const string VALIDATE_REMOVE_ERROR               = "失敗";
        /// <summary>
        /// Operator labels shown in validation rows. Under EnumValidateMatchItem.Operator they are
        /// the very text the regular expression is tested against, so a pattern written against
        /// these labels stops matching if they change.
        /// </summary>
        public const string VALIDATE_OPERATION_BETWEEN          = "次の値の間";
        public const string VALIDATE_OPERATION_NOTBETWEEN       = "次の値の間以外";
        public const string VALIDATE_OPERATION_EQUAL            = "次の値に等しい";
        public const string VALIDATE_OPERATION_NOTEQUAL         = "次の値に等しくない";
        public const string VALIDATE_OPERATION_GREATERTHAN      = "次の値より大きい";
        public const string VALIDATE_OPERATION_LESSTHAN         = "次の値より小さい";
        public const string VALIDATE_OPERATION_GREATERTHANOREQUAL = "次の値以上";
        public const string VALIDATE_OPERATION_LESSTHANOREQUAL  = "次の値以下";
        public const string VALIDATE_OPERATION_NONE             = "なし";
        public const string VALIDATE_OPERATION_UNKNOWN          = "不明";
        /// <summary>
        /// Type labels for the type column of validation rows, produced by ValidateTypeToString.
        /// </summary>
        public const string VALIDATE_TYPE_DECIMAL               = "小数点数";
        public const string VALIDATE_TYPE_WHOLE                 = "整数";
        public const string VALIDATE_TYPE_LIST                  = "リスト";
        public const string VALIDATE_TYPE_DATE                  = "日付";
        public const string VALIDATE_TYPE_TIME                  = "時刻";
        public const string VALIDATE_TYPE_TEXTLENGTH            = "文字列";
        public const string VALIDATE_TYPE_CUSTOM                = "ユーザー設定";
        public const string VALIDATE_TYPE_NONE                  = "なし";
        public const string VALIDATE_TYPE_UNKNOWN               = "不明";

        /// <summary>
        /// コールバック
        /// </summary>
        public delegate void CallbackListViewItems(EnumKind enumKind, EnumProceedMode enumProceedMode, string[] strItems);
        /// <summary>
        /// CallbackLogMessage receives one formatted log line. During a run it is called, like the
        /// progress and list-view callbacks, from the worker task's thread, so a receiver that
        /// touches UI controls has to marshal the call itself.
        /// </summary>
        public delegate void CallbackLogMessage(string strLogMessage);
        /// <summary>
        /// Raised by each Handle method after its task has ended. It echoes the run's arguments so
        /// the caller knows which run finished, and the return code it passes is always Success.
        /// </summary>
        public delegate void CallbackProcessCompleted(EnumKind enumKind, EnumProceedMode enumProceedMode, string strRegularExpressions, EnumValidateMatchItem enumValidateMatchItem, List<int> listSelectedItem, EnumReturnCode enumReturnCode);
        /// <summary>
        /// Gets lngItems, the number of items counted so far, and lngTreated, the number that
        /// matched or were selected. It fires once per counted item and again each time lngTreated
        /// grows.
        /// </summary>
        public delegate void CallbackProgress(EnumKind enumKind, EnumProceedMode enumProceedMode, long lngItems, long lngTreated);

        /// <summary>
        /// Excel処理用メンバー
        /// </summary>
        private SpreadsheetDocument m_SpreadsheetDocument = null;       // 開いているExcelファイル
        /// <summary>
        /// Kept with AutoSave off, so edits made by a run are written to the file only when
        /// SaveExcelBook is called.
        /// </summary>
        private OpenSettings m_OpenSettings = null;                     // ファイルを開く時の設定
        /// <summary>
        /// Path passed to the last successful OpenExcelBook, used in save log lines and reset to
        /// empty on close.
        /// </summary>
        private string m_StrOpenedFileName = string.Empty;              // 開いたファイル名

        /// <summary>
        /// 処理メンバー
        /// </summary>
        AutoResetEvent m_ReTaskTerminated = new AutoResetEvent(true);           // 再処理終了
        /// <summary>
        /// The progress, list-view and log callbacks must be set before OpenExcelBook, which
        /// refuses to open otherwise. The task methods then call the progress and log callbacks
        /// without a null check.
        /// </summary>
        CallbackProgress m_CallbackProgress = null;                             // 進行状況コールバック
        CallbackListViewItems m_CallbackListViewItems = null;                   // 表示アイテムコールバック
        CallbackLogMessage m_CallbackLogMessage = null;                         // 処理メッセージコールバック
        CallbackProcessCompleted m_CallbackProcessCompleted = null;             // 処理終了コールバック
        /// <summary>
        /// Non-null while a Handle method's run is in progress. Each Handle method returns at once
        /// while it is set, and clears it only after the task has finished and the event has been
        /// consumed.
        /// </summary>
        Task m_Task = null;
        /// <summary>
        /// Created anew for each run. Its token is handed to the task, and Interrupt cancels it.
        /// </summary>
        CancellationTokenSource m_TokenSource = null;

        /// <summary>
        /// 数式データ用関係
        /// <summary>
        public int GetFormulasColumns()
        {
            // Same value as ELEMENT_NUMBER_FORMULAS, the length of every formula row array.
            return ELEMENT_NUMBER_FORMULAS;
        }

        /// <summary>
        /// 名前の定義用関係
        /// <summary>
        public int GetNamedColumns()
        {
            return ELEMENT_NUMBER_NAMED;
        }

        /// <summary>
        /// データの入力規則用関係
        /// <summary>
        public int GetValidateColumns()
        {
            return ELEMENT_NUMBER_VALIDATE;
        }

        /// <summary>
        /// Excel操作共通関係
        /// <summary>
        public string GetOpenedFileName()
        {
            return m_StrOpenedFileName;
        }

        public bool IsFileOpen()
        {
            // A document counts as open from a successful OpenExcelBook until CloseExcelBook
            // clears this field.
            if (m_SpreadsheetDocument == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// コールバック関係
        /// <summary>
        public void SetCallbackProgress(CallbackProgress callbackProgress)
        {
            // Each setter replaces the previous callback. Setting null for progress, list view or
            // log makes the next OpenExcelBook fail with the matching code.
            m_CallbackProgress = callbackProgress;
        }

        public void SetCallbackProcessCompleted(CallbackProcessCompleted callbackProcessCompleted)
        {
            // Optional: the Handle methods raise the completion callback only when it is set.
            m_CallbackProcessCompleted = callbackProcessCompleted;
        }

        public void SetCallbackListViewItems(CallbackListViewItems callbackListViewItems)
        {
            m_CallbackListViewItems = callbackListViewItems;
        }

        public void SetCallbackLogMessage(CallbackLogMessage callbackLogMessage)
        {
            m_CallbackLogMessage = callbackLogMessage;
        }

        /// <summary>
        /// ファイルを開く
        /// <summary>
        public EnumReturnCode OpenExcelBook(string strFileName)
        {
            // Checks run in this order (file name, then the progress, list-view and log
            // callbacks), so with several problems only the first is reported. Nothing is opened
            // or changed when a check fails.
            if (string.IsNullOrEmpty(strFileName) == true)
            {
                return EnumReturnCode.InvalidFileName;
            }

            if (m_CallbackProgress == null)
            {
                return EnumReturnCode.InvalidCallbackProgress;
            }

            if (m_CallbackListViewItems == null)
            {
                return EnumReturnCode.InvalidCallbackListViewItems;
            }

            if (m_CallbackLogMessage == null)
            {
                return EnumReturnCode.InvalidCallbackProcessMessage;
            }

            try
            {
                m_OpenSettings = new OpenSettings();
                m_OpenSettings.AutoSave = false;
                // Opens the package editable (second argument true). Any failure, such as a
                // missing or locked file or one that is not a spreadsheet package, is reported
                // only as CanNotOpenFile. The document and file-name fields then keep their
                // earlier values, because the assignments after Open never run.
                m_SpreadsheetDocument = SpreadsheetDocument.Open(strFileName, true, m_OpenSettings);
                m_StrOpenedFileName = strFileName;
            }
            catch
            {
                return EnumReturnCode.CanNotOpenFile;
            }

            return EnumReturnCode.Success;
        }

        /// <summary>
        /// ファイル保存
        /// <summary>
        public EnumReturnCode SaveExcelBook()
        {
            // Without an open document there is nothing to save.
            if (m_SpreadsheetDocument == null)
            {
                return EnumReturnCode.SpreadsheetDocumentNull;
            }

            WorkbookPart workbookPart = m_SpreadsheetDocument.WorkbookPart;
            try
            {
                // The workbook part's DOM is written back first, then the package Save writes the
                // contents of its parts, which carries the worksheet edits made by the tasks.
                workbookPart.Workbook.Save();
                m_SpreadsheetDocument.Save();
                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_SUCCESS, m_StrOpenedFileName, MSG_LOG_SAVE_SUCCESS));
            }
            catch (Exception e)
            {
                // On failure two lines are logged, naming the file and giving the exception
                // message, and CanNotSaveFile is returned. The document stays open with its edits.
                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_ERROR, m_StrOpenedFileName, MSG_LOG_SAVE_ERROR));
                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, e.Message));
                return EnumReturnCode.CanNotSaveFile;
            }

            return EnumReturnCode.Success;
        }

        /// <summary>
        /// ファイルを閉じる
        /// <summary>
        public EnumReturnCode CloseExcelBook()
        {
            // Closing when nothing is open counts as success, so this can be called
            // unconditionally.
            if (m_SpreadsheetDocument == null)
            {
                return EnumReturnCode.Success;
            }

            try
            {
                // Disposing with AutoSave off drops edits that SaveExcelBook did not write. If
                // Dispose throws, the fields stay as they were and CanNotCloseFile is returned.
                m_SpreadsheetDocument.Dispose();
                m_SpreadsheetDocument = null;
                m_StrOpenedFileName = string.Empty;
            }
            catch (Exception)
            {
                return EnumReturnCode.CanNotCloseFile;
            }

            return EnumReturnCode.Success;
        }

        /// <summary>
        /// 中断
        /// <summary>
        public void Interrupt()
        {
            // Only requests cancellation. The task stops at its next token check, after the
            // current item, and the Handle method then finishes as usual and still reports
            // Success. With no run in progress the call does nothing.
            if (m_Task != null)
            {
                m_TokenSource.Cancel();
            }
        }

        /// <summary>
        /// 数式データ関係
        /// <summary>
        public async void HandleFormulas(EnumProceedMode enumProceedMode, string strRegularExpressions, List<int> listSelectedItem, bool isDisplayRemoveResult)
        {
            // With no open document, or while another run is active, the call returns silently: no
            // log line and no completion callback.
            if (m_SpreadsheetDocument == null)
            {
                return;
            }

            if (m_Task != null)
            {
                return;
            }

            // A fresh token source for each run means an Interrupt aimed at an earlier run cannot
            // cancel this one.
            m_TokenSource = new CancellationTokenSource();
            var token = m_TokenSource.Token;
            try
            {
                // The work runs on a thread-pool thread through Task.Run. The method is async
                // void, so the caller gets control back at this await and learns of the end only
                // through CallbackProcessCompleted.
                await (m_Task = Task.Run(() => { TaskFormulas(token, m_ReTaskTerminated, enumProceedMode, strRegularExpressions, listSelectedItem, isDisplayRemoveResult); }));
            }
            catch (Exception e)
            {
                // 処理中の例外はログに出し、処理終了として扱う
                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, e.Message));
                // An exception escaping the task body is rethrown by the await and lands here. The
                // event is set by hand because the body never reached its own Set, and the wait
                // below could otherwise block.
                m_ReTaskTerminated.Set();
            }
            // Consumes the signal set at the end of the task. The event starts signalled and
            // setting a signalled event changes nothing, so each run leaves it reset here for the
            // next one.
            m_ReTaskTerminated.WaitOne();
            // m_Task is cleared only after the wait, so the guard above keeps refusing new runs
            // until this run is fully over.
            m_Task.Dispose();
            m_Task = null;

            if (m_CallbackProcessCompleted != null)
            {
                // The run's arguments are echoed back with Success, even when the run was
                // interrupted or logged removal errors.
                m_CallbackProcessCompleted.Invoke(EnumKind.Formulas, enumProceedMode, strRegularExpressions, EnumValidateMatchItem.None, listSelectedItem, EnumReturnCode.Success);
            }
        }

        /// <summary>
        /// 名前の定義用関係
        /// <summary>
        public async void HandleNamed(EnumProceedMode enumProceedMode, string strRegularExpressions, List<int> listSelectedItem, bool isDisplayRemoveResult)
        {
            // Same flow as HandleFormulas, running TaskNamed and reporting EnumKind.Named. See
            // that method for the guards, the event handshake and the completion call.
            if (m_SpreadsheetDocument == null)
            {
                return;
            }

            if (m_Task != null)
            {
                return;
            }

            m_TokenSource = new CancellationTokenSource();
            var token = m_TokenSource.Token;
            try
            {
                await (m_Task = Task.Run(() => { TaskNamed(token, m_ReTaskTerminated, enumProceedMode, strRegularExpressions, listSelectedItem, isDisplayRemoveResult); }));
            }
            catch (Exception e)
            {
                // 処理中の例外はログに出し、処理終了として扱う
                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, e.Message));
                m_ReTaskTerminated.Set();
            }
            m_ReTaskTerminated.WaitOne();
            m_Task.Dispose();
            m_Task = null;

            if (m_CallbackProcessCompleted != null)
            {
                m_CallbackProcessCompleted.Invoke(EnumKind.Named, enumProceedMode, strRegularExpressions, EnumValidateMatchItem.None, listSelectedItem, EnumReturnCode.Success);
            }
        }

        /// <summary>
        /// データの入力規則
        /// <summary>
        public async void HandleValidate(EnumProceedMode enumProceedMode, string strRegularExpressions, EnumValidateMatchItem enumValidateMatchItem, List<int> listSelectedItem, bool isDisplayRemoveResult)
        {
            // Same flow as HandleFormulas. The extra enumValidateMatchItem is passed to
            // TaskValidate and echoed to the completion callback.
            if (m_SpreadsheetDocument == null)
            {
                return;
            }

            if (m_Task != null)
            {
                return;
            }

            m_TokenSource = new CancellationTokenSource();
            var token = m_TokenSource.Token;
            try
            {
                await (m_Task = Task.Run(() => { TaskValidate(token, m_ReTaskTerminated, enumProceedMode, strRegularExpressions, enumValidateMatchItem, listSelectedItem, isDisplayRemoveResult); }));
            }
            catch (Exception e)
            {
                // 処理中の例外はログに出し、処理終了として扱う
                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, e.Message));
                m_ReTaskTerminated.Set();
            }
            m_ReTaskTerminated.WaitOne();
            m_Task.Dispose();
            m_Task = null;

            if (m_CallbackProcessCompleted != null)
            {
                m_CallbackProcessCompleted.Invoke(EnumKind.Validate, enumProceedMode, strRegularExpressions, enumValidateMatchItem, listSelectedItem, EnumReturnCode.Success);
            }
        }

        /// <summary>
        /// 数式データ用
        /// </summary>
        private void TaskFormulas(CancellationToken token, AutoResetEvent resetEvent, EnumProceedMode enumProceedMode, 
            string strRegularExpressions, List<int> listSelectedItem, bool isDisplayRemoveResult)
        {
            // Walks every sheet, counts each cell that has a formula element and applies
            // enumProceedMode to it. The text tested against the pattern is the formula as shown
            // to the user: a shared-formula follower gets its own text rebuilt from the master,
            // and external workbook numbers are replaced by file names. A cell's number is its
            // position in this walk, with sheets in workbook order and cells from last to first,
            // and RemoveSelectedItems matches against that number.
            string strFormula = String.Empty;
            string strFormulaType = string.Empty;
            string strCell = String.Empty;
            string strProceedKind = string.Empty;
            long lngItems = 0;
            long lngTreated = 0;

            m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_SUCCESS, MSG_LOG_FORMULAS, MSG_LOG_PROCESS_START));

            // Only RemoveSelectedItems needs the selection list. A null list ends the run right
            // after logging, still setting the event so the Handle method can finish.
            if (enumProceedMode == EnumProceedMode.RemoveSelectedItems)
            {
                if (listSelectedItem == null)
                {
                    m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_INVALID_SELECTED_ITEM));
                    resetEvent.Set();
                    return;
                }
            }

            var workbookPart = m_SpreadsheetDocument.WorkbookPart;
            // Built once per run: a map from external workbook number to target Uri, used to
            // rewrite "[n]" prefixes in every formula.
            var uriSourceDic = GetExternalBookUriIndex(m_SpreadsheetDocument);

            // 関数チェーン取得
            var calculationChainCell = CreateCalculationCellsDictionary(workbookPart.CalculationChainPart);

            // シート 単位で取得
            foreach (var sheet in workbookPart.Workbook.Descendants<Sheet>())
            {
                // The sheet's relationship id leads to its worksheet part. The calculation chain
                // dictionary built above is shared by all sheets of the run and shrinks as formula
                // cells are removed. Shared formula indexes are numbered per worksheet, so the
                // master dictionary below is rebuilt for each sheet.
                var worksheetPart = (WorksheetPart)(workbookPart.GetPartById(sheet.Id));

                // 式マスターを取得
                var sharedFormulaDic = CreateSharedMasterFormulaDictionary(worksheetPart);

                // セル単位で取得
                var cells = worksheetPart.Worksheet.Descendants<Cell>().ToList();
                // Runs from the last cell to the first, so removing cells[i] from the list in a
                // removal mode does not shift the indexes still to be visited. The list is a
                // snapshot taken before the loop, and cells removed from the worksheet are dropped
                // from it too.
                for (int i = cells.Count - 1; i >= 0; i--)
                {
                    if (cells[i].CellFormula != null)
                    {
                        // Every formula cell is counted, matching or not, so numbering depends
                        // only on the walk order. Example: a sheet whose formula cells are A1, B1
                        // and C1 in document order numbers them C1=1, B1=2, A1=3, and the next
                        // sheet continues from 4.
                        lngItems++;
                        m_CallbackProgress.Invoke(EnumKind.Formulas, enumProceedMode, lngItems, lngTreated);

                        // Defaults to the Normal label, and only a shared-formula follower
                        // switches to the Shared label. Array and other formulas that carry their
                        // own text are also shown as Normal.
                        strFormulaType = CellFormulaValues.Normal.ToString();

                        strFormula = cells[i].CellFormula.Text;

                        // 式がブランク時（共有数式と判断し修正）
                        if (strFormula == "")
                        {
                            // A formula element with no text is treated as a follower of a shared
                            // formula. If it has a shared index whose master is found on this
                            // sheet, its text is rebuilt relative to its own cell. If no master is
                            // found, the formula stays empty, and an empty text matches any
                            // pattern that matches an empty string, such as ".*".
                            if (cells[i].CellFormula?.FormulaType != null)
                            {
                                if (cells[i].CellFormula?.FormulaType == CellFormulaValues.Shared)
                                {
                                    if (cells[i].CellFormula?.SharedIndex != null)
                                    {
                                        strFormulaType = CellFormulaValues.Shared.ToString();

                                        MasterFormulaAndCell masterFormulaAndCell;
                                        if (sharedFormulaDic.TryGetValue((uint)cells[i].CellFormula.SharedIndex, out masterFormulaAndCell))
                                        {
                                            // CellReference is a StringValue that converts
                                            // implicitly to the string parameter. Example: master
                                            // at B2 holding A1*2 and this cell at B3 give an
                                            // offset of one row and no columns, so the rebuilt
                                            // text is A2*2.
                                            strFormula = GetSharedFormula(masterFormulaAndCell.strCell, cells[i].CellReference, masterFormulaAndCell.strFormula);
                                        }
                                    }
                                }
                            }
                        }

                        // Runs for every formula, so both the listed and the matched text show the
                        // external workbook's file name in place of "[n]", as traced in
                        // GetExternalBookUriFromIndex.
                        strFormula = GetExternalBookUriFromIndex(strFormula, uriSourceDic);

                        strCell = string.Empty;
                        if (cells[i].CellReference != null)
                        {
                            // Cell address as written in the file, such as C5, or empty when the
                            // cell has no reference attribute. On removal it is also the key
                            // matched against calculation chain entries.
                            strCell = cells[i].CellReference.ToString() != null ? cells[i].CellReference.ToString() : string.Empty;
                        }

                        // 正規表現に該当した数式を表示する
                        if (enumProceedMode == EnumProceedMode.List)
                        {
                            strProceedKind = FORMULAS_LIST_SUCCESS;
                            // Regex.IsMatch uses strRegularExpressions as given on each call. An
                            // invalid or null pattern throws, which ends the task, and the Handle
                            // method's catch logs the message.
                            if (Regex.IsMatch(strFormula, strRegularExpressions))
                            {
                                lngTreated++;
                                m_CallbackProgress.Invoke(EnumKind.Formulas, enumProceedMode, lngItems, lngTreated);
                                if (m_CallbackListViewItems != null)
                                {
                                    // List rows carry lngItems, the walk position that a later
                                    // RemoveSelectedItems run compares against. Only matching
                                    // cells get a row.
                                    m_CallbackListViewItems.Invoke(EnumKind.Formulas, enumProceedMode,
                                        new string[ELEMENT_NUMBER_FORMULAS] { lngItems.ToString(), strProceedKind, sheet.Name.ToString(), strCell, strFormulaType, strFormula }
                                    );
                                }
                            }
                        }

                        // 正規表現に該当した数式を削除する
                        else if (enumProceedMode == EnumProceedMode.RemoveRegularExpressions)
                        {
                            strProceedKind = FORMULAS_REMOVE_SUCCESS;
                            // Removal rows carry lngTreated, the running count of removals, so
                            // their first column counts from 1 and is not the walk position.
                            if (Regex.IsMatch(strFormula, strRegularExpressions))
                            {
                                lngTreated++;
                                m_CallbackProgress.Invoke(EnumKind.Formulas, enumProceedMode, lngItems, lngTreated);
                                try
                                {
                                    // Before the master of a shared formula goes, every follower
                                    // still pointing at it gets its own rebuilt formula text. For
                                    // any other cell this call changes nothing.
                                    ExpandSharedFormulaDependentCells(cells, cells[i]);
                                    // The whole cell element is removed, not just its formula, so
                                    // its cached value and style go too. Dropping it from the
                                    // snapshot keeps later follower searches on this sheet from
                                    // seeing a removed cell.
                                    cells[i].CellFormula.Remove();
                                    cells[i].Remove();
                                    cells.Remove(cells[i]);

                                    // The calculation chain is keyed by the sheet's numeric
                                    // sheetId. The worksheet part is therefore mapped back to its
                                    // relationship id, and then to the Sheet element that carries
                                    // that id.
                                    var sheetId = workbookPart.GetIdOfPart(worksheetPart);
                                    var calcSheetId = workbookPart.Workbook.GetFirstChild<Sheets>().Elements<Sheet>().FirstOrDefault(e => (string)e.Id == sheetId)?.SheetId;
                                    if (calculationChainCell.TryGetValue((uint)calcSheetId, out List<CalculationCell> calcCells))
                                    {
                                        // Every chain entry for this cell on this sheet is dropped
                                        // from both the document and the sheet's list. The loop
                                        // runs backwards so that removal keeps the remaining
                                        // indexes valid.
                                        for (int j = calcCells.Count - 1; j >= 0; j--)
                                        {
                                            if ((string)calcCells[j].CellReference == strCell)
                                            {
                                                calcCells[j].Remove();
                                                calcCells.Remove(calcCells[j]);
                                            }
                                        }
                                        // A sheet with no chain entries left loses its key, so the
                                        // dictionary count reaches zero just when the chain holds
                                        // no entries at all.
                                        if (calcCells.Count == 0)
                                        {
                                            calculationChainCell.Remove((uint)calcSheetId);
                                        }
                                    }
                                    // CalcChainを削除する
                                    if (calculationChainCell.Count == 0)
                                    {
                                        // Once every chain entry is gone, the chain part itself is
                                        // deleted from the workbook rather than left empty.
                                        workbookPart.DeletePart(workbookPart.CalculationChainPart);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failed removal is logged with sheet, cell, type and
                                    // message. The row still appears with the failure label, and
                                    // the walk goes on with the next cell.
                                    strProceedKind = FORMULAS_REMOVE_ERROR;
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Sheet=", sheet.Name.ToString()));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Cell=", strCell));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Type=", strFormulaType));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                                }

                                if (m_CallbackListViewItems != null)
                                {
                                    // Removal rows appear only when isDisplayRemoveResult is set,
                                    // while the progress callback fires regardless.
                                    if (isDisplayRemoveResult == true)
                                    {
                                        m_CallbackListViewItems.Invoke(EnumKind.Formulas, enumProceedMode,
                                            new string[ELEMENT_NUMBER_FORMULAS] { lngTreated.ToString(), strProceedKind, sheet.Name.ToString(), strCell, strFormulaType, strFormula }
                                        );
                                    }
                                }
                            }
                        }

                        // 選択アイテムに該当した数式を削除する
                        else if (enumProceedMode == EnumProceedMode.RemoveSelectedItems)
                        {
                            strProceedKind = FORMULAS_REMOVE_SUCCESS;
                            var isSelectedItem = false;
                            // An item is selected when its walk number appears anywhere in
                            // listSelectedItem. Duplicates make no difference and an empty list
                            // selects nothing. The numbers must come from a List run over the
                            // same, unchanged workbook, or they point at other cells.
                            if (listSelectedItem.Count() > 0)
                            {
                                foreach (int item in listSelectedItem)
                                {

                                    if (lngItems == item)
                                    {
                                        isSelectedItem = true;
                                    }
                                }
                            }
                            if (isSelectedItem == true)
                            {
                                lngTreated++;
                                m_CallbackProgress.Invoke(EnumKind.Formulas, enumProceedMode, lngItems, lngTreated);
                                try
                                {
                                    // Same removal steps as the regular expression branch: expand
                                    // the followers of a shared master, then drop the cell and its
                                    // calculation chain entries.
                                    ExpandSharedFormulaDependentCells(cells, cells[i]);
                                    cells[i].CellFormula.Remove();
                                    cells[i].Remove();
                                    cells.Remove(cells[i]);

                                    var sheetId = workbookPart.GetIdOfPart(worksheetPart);
                                    var calcSheetId = workbookPart.Workbook.GetFirstChild<Sheets>().Elements<Sheet>().FirstOrDefault(e => (string)e.Id == sheetId)?.SheetId;
                                    if (calculationChainCell.TryGetValue((uint)calcSheetId, out List<CalculationCell> calcCells))
                                    {
                                        for (int j = calcCells.Count - 1; j >= 0; j--)
                                        {
                                            if ((string)calcCells[j].CellReference == strCell)
                                            {
                                                calcCells[j].Remove();
                                                calcCells.Remove(calcCells[j]);
                                            }
                                        }
                                        if (calcCells.Count == 0)
                                        {
                                            calculationChainCell.Remove((uint)calcSheetId);
                                        }
                                    }
                                    // CalcChainを削除する
                                    if (calculationChainCell.Count == 0)
                                    {
                                        workbookPart.DeletePart(workbookPart.CalculationChainPart);
                                    }
                                }
                                catch (Exception e)
                                {
                                    strProceedKind = FORMULAS_REMOVE_ERROR;
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Sheet=", sheet.Name.ToString()));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Cell=", strCell));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Type=", strFormulaType));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                                }

                                if (m_CallbackListViewItems != null)
                                {
                                    if (isDisplayRemoveResult == true)
                                    {
                                        m_CallbackListViewItems.Invoke(EnumKind.Formulas, enumProceedMode,
                                            new string[ELEMENT_NUMBER_FORMULAS] { lngTreated.ToString(), strProceedKind, sheet.Name.ToString(), strCell, strFormulaType, strFormula }
                                        );
                                    }
                                }
                            }
                        }

                        // The token is checked only after a formula cell has been fully handled,
                        // so an interrupt never stops a removal halfway. Cells without formulas
                        // are passed over with no check.
                        if (token.IsCancellationRequested == true)
                        {
                            break;
                        }
                    }
                }

                // Leaves the sheet loop as well. The end log line and the event below still run.
                if (token.IsCancellationRequested == true)
                {
                    break;
                }
            }

            m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_SUCCESS, MSG_LOG_FORMULAS, MSG_LOG_PROCESS_END));
            // Setting the event is the last step, and the Handle method waits on it before
            // clearing m_Task.
            resetEvent.Set();
        }

        /// <summary>
        /// 名前の定義用
        /// </summary>
        private void TaskNamed(CancellationToken token, AutoResetEvent resetEvent, EnumProceedMode enumProceedMode,
            string strRegularExpressions, List<int> listSelectedItem, bool isDisplayRemoveResult)
        {
            // Walks the workbook's defined names from last to first and gives each one a number.
            // It lists, unhides or removes those whose number is selected, or whose reference text
            // matches the pattern once external workbook numbers are rewritten as file names. Only
            // the reference text is matched, never the name itself.
            string strDisplay = string.Empty;
            string strReferenceRange = string.Empty;
            string strName = string.Empty;
            string strProceedKind = string.Empty;
            long lngItems = 0;
            long lngTreated = 0;

            m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_SUCCESS, MSG_LOG_NAMED, MSG_LOG_PROCESS_START));

            var workbookPart = m_SpreadsheetDocument.WorkbookPart;
            var uriSourceDic = GetExternalBookUriIndex(m_SpreadsheetDocument);

            // A workbook without a definedNames element yields an empty list, so the run only logs
            // its start and end.
            var definedNames = workbookPart.Workbook.DefinedNames;
            List<DocumentFormat.OpenXml.Spreadsheet.DefinedName> definedNameList = null;
            if (definedNames == null)
            {
                definedNameList = new List<DocumentFormat.OpenXml.Spreadsheet.DefinedName>();
            }
            else
            {
                definedNameList = definedNames.Elements<DocumentFormat.OpenXml.Spreadsheet.DefinedName>().ToList();
            }

            // Runs backwards so that removing entries from definedNameList in a removal mode keeps
            // the indexes still to be visited valid.
            for (int i = definedNameList.Count - 1; i >= 0; i--)
            {
                // Counted before the text check, so a name with no reference text still takes a
                // number. It is not processed, though, and the cancellation check at the end of
                // the block is skipped for it.
                lngItems++;
                m_CallbackProgress.Invoke(EnumKind.Named, enumProceedMode, lngItems, lngTreated);

                strDisplay = string.Empty;
                strReferenceRange = string.Empty;
                strName = string.Empty;
                if (definedNameList[i].Text != null)
                {
                    strReferenceRange = GetExternalBookUriFromIndex(definedNameList[i].Text, uriSourceDic);

                    if (definedNameList[i].Name != null)
                    {
                        strName = (string)definedNameList[i].Name;
                    }

                    // An absent hidden attribute means visible; only an explicit true gives the
                    // hide label.
                    if (definedNameList[i].Hidden == null)
                    {
                        strDisplay = NAMED_DISPLAY_SHOW;
                    }
                    else
                    {
                        if (definedNameList[i].Hidden == false)
                        {
                            strDisplay = NAMED_DISPLAY_SHOW;
                        }
                        else
                        {
                            strDisplay = NAMED_DISPLAY_HIDE;
                        }
                    }

                    // 非表示以外の場合
                    if (enumProceedMode == EnumProceedMode.List)
                    {
                        strProceedKind = NAMED_LIST_SUCCESS;
                        // List rows carry lngItems, the position that a later
                        // UnHiddenSelectedItems or RemoveSelectedItems run matches against.
                        if (Regex.IsMatch(strReferenceRange, strRegularExpressions))
                        {
                            lngTreated++;
                            m_CallbackProgress.Invoke(EnumKind.Named, enumProceedMode, lngItems, lngTreated);
                            if (m_CallbackListViewItems != null)
                            {
                                m_CallbackListViewItems.Invoke(EnumKind.Named, enumProceedMode,
                                    new string[ELEMENT_NUMBER_NAMED] { lngItems.ToString(), strProceedKind, strDisplay, strName, strReferenceRange }
                                );
                            }
                        }
                    }
                    else if (enumProceedMode == EnumProceedMode.UnHiddenRegularExpressions)
                    {
                        strProceedKind = NAMED_UNHIDDEN_SUCCESS;
                        if (Regex.IsMatch(strReferenceRange, strRegularExpressions) == true)
                        {
                            lngTreated++;
                            m_CallbackProgress.Invoke(EnumKind.Named, enumProceedMode, lngItems, lngTreated);
                            // Writes hidden="false" on the element rather than removing the
                            // attribute, and the row then shows the visible label. A name that is
                            // already visible is counted and rewritten the same way.
                            definedNameList[i].Hidden = false;
                            strDisplay = NAMED_DISPLAY_SHOW;
                            if (m_CallbackListViewItems != null)
                            {
                                if (isDisplayRemoveResult == true)
                                {
                                    m_CallbackListViewItems.Invoke(EnumKind.Named, enumProceedMode,
                                        new string[ELEMENT_NUMBER_NAMED] { lngTreated.ToString(), strProceedKind, strDisplay, strName, strReferenceRange }
                                    );
                                }
                            }
                        }
                    }
                    else if (enumProceedMode == EnumProceedMode.UnHiddenSelectedItems)
                    {
                        strProceedKind = NAMED_UNHIDDEN_SUCCESS;
                        var isSelectedItem = false;
                        // listSelectedItem must be non-null in the selected modes, since Count()
                        // is called on it directly. Selection works as in TaskFormulas: the walk
                        // number must appear in the list.
                        if (listSelectedItem.Count() > 0)
                        {
                            foreach (int item in listSelectedItem)
                            {

                                if (lngItems == item)
                                {
                                    isSelectedItem = true;
                                }
                            }
                        }
                        if (isSelectedItem == true)
                        {
                            lngTreated++;
                            m_CallbackProgress.Invoke(EnumKind.Named, enumProceedMode, lngItems, lngTreated);
                            definedNameList[i].Hidden = false;
                            strDisplay = NAMED_DISPLAY_SHOW;
                            if (m_CallbackListViewItems != null)
                            {
                                if (isDisplayRemoveResult == true)
                                {
                                    m_CallbackListViewItems.Invoke(EnumKind.Named, enumProceedMode,
                                        new string[ELEMENT_NUMBER_NAMED] { lngTreated.ToString(), strProceedKind, strDisplay, strName, strReferenceRange }
                                    );
                                }
                            }
                        }
                    }

                    // 非表示、または下記の場合
                    else if (enumProceedMode == EnumProceedMode.RemoveRegularExpressions)
                    {
                        strProceedKind = NAMED_REMOVE_SUCCESS;
                        if (Regex.IsMatch(strReferenceRange, strRegularExpressions) == true)
                        {
                            lngTreated++;
                            m_CallbackProgress.Invoke(EnumKind.Named, enumProceedMode, lngItems, lngTreated);
                            try
                            {
                                // Removes the defined name from the document and from the list. On
                                // failure the row gets the failure label and the details are
                                // logged.
                                definedNameList[i].Remove();
                                definedNameList.Remove(definedNameList[i]);
                            }
                            catch (Exception e)
                            {
                                strProceedKind = NAMED_REMOVE_ERROR;
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Hidden=", strDisplay));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Name=", strName));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "ReferenceRange=", strReferenceRange));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                            }
                            if (m_CallbackListViewItems != null)
                            {
                                if (isDisplayRemoveResult == true)
                                {
                                    m_CallbackListViewItems.Invoke(EnumKind.Named, enumProceedMode,
                                        new string[ELEMENT_NUMBER_NAMED] { lngTreated.ToString(), strProceedKind, strDisplay, strName, strReferenceRange }
                                    );
                                }
                            }
                        }
                    }
                    else if (enumProceedMode == EnumProceedMode.RemoveSelectedItems)
                    {
                        strProceedKind = NAMED_REMOVE_SUCCESS;
                        var isSelectedItem = false;
                        if (listSelectedItem.Count() > 0)
                        {
                            foreach (int item in listSelectedItem)
                            {

                                if (lngItems == item)
                                {
                                    isSelectedItem = true;
                                }
                            }
                        }
                        if (isSelectedItem == true)
                        {
                            lngTreated++;
                            m_CallbackProgress.Invoke(EnumKind.Named, enumProceedMode, lngItems, lngTreated);
                            try
                            {
                                definedNameList[i].Remove();
                                definedNameList.Remove(definedNameList[i]);
                            }
                            catch (Exception e)
                            {
                                strProceedKind = NAMED_REMOVE_ERROR;
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Hidden=", strDisplay));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Name=", strName));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "ReferenceRange=", strReferenceRange));
                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                            }
                            if (m_CallbackListViewItems != null)
                            {
                                if (isDisplayRemoveResult == true)
                                {
                                    m_CallbackListViewItems.Invoke(EnumKind.Named, enumProceedMode,
                                        new string[ELEMENT_NUMBER_NAMED] { lngTreated.ToString(), strProceedKind, strDisplay, strName, strReferenceRange }
                                    );
                                }
                            }
                        }
                    }

                    // Checked once for each name that has reference text. Breaking leaves the
                    // remaining, earlier names untouched.
                    if (token.IsCancellationRequested == true)
                    {
                        break;
                    }
                }
            }

            m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_SUCCESS, MSG_LOG_NAMED, MSG_LOG_PROCESS_END));
            // Last step, as in TaskFormulas, so the Handle method can finish.
            resetEvent.Set();
        }

        /// <summary>
        /// データの入力規則用
        /// </summary>
        private void TaskValidate(CancellationToken token, AutoResetEvent resetEvent, EnumProceedMode enumProceedMode,
            string strRegularExpressions, EnumValidateMatchItem enumValidateMatchItem, List<int> listSelectedItem, bool isDisplayRemoveResult)
        {
            // lngItems and lngTreated are shared through ref parameters by both walkers and across
            // all sheets. Validation numbers therefore run on from one sheet to the next, and from
            // classic rules to extension rules, without restarting.
            long lngItems = 0;
            long lngTreated = 0;

            m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_SUCCESS, MSG_LOG_VALIDATE, MSG_LOG_PROCESS_START));

            var workbookPart = m_SpreadsheetDocument.WorkbookPart;
            var sheets = workbookPart.Workbook.Descendants<Sheet>().ToList();

            // Sheets are visited from last to first, unlike in TaskFormulas. Within each sheet the
            // classic dataValidations come before the x14 extension rules, and this order fixes
            // the item numbers that RemoveSelectedItems relies on.
            for (int sheetNo = sheets.Count - 1; sheetNo >= 0; sheetNo--)
            {
                // The sheet name is passed on as text for the rows and the error logs.
                var worksheetPart = (WorksheetPart)(workbookPart.GetPartById(sheets[sheetNo].Id));
                var worksheet = worksheetPart.Worksheet;

                // 通常の入力規則
                WorksheetDataValidations(token, enumProceedMode, strRegularExpressions, enumValidateMatchItem, listSelectedItem, isDisplayRemoveResult,
                    worksheet, sheets[sheetNo].Name.ToString(), ref lngItems, ref lngTreated);

                // Checked between the two walkers, so an interrupt during a sheet's classic rules
                // also skips its extension rules.
                if (token.IsCancellationRequested == true)
                {
                    break;
                }

                // 機能拡張入力規則に対する操作
                WorksheetExtensionListDataValidation(token, enumProceedMode, strRegularExpressions, enumValidateMatchItem, listSelectedItem, isDisplayRemoveResult,
                    worksheet, sheets[sheetNo].Name.ToString(), ref lngItems, ref lngTreated);

                if (token.IsCancellationRequested == true)
                {
                    break;
                }
            }

            m_CallbackLogMessage.Invoke(String.Format("[{0}] {1} {2}", MSG_LOG_SUCCESS, MSG_LOG_VALIDATE, MSG_LOG_PROCESS_END));
            resetEvent.Set();
        }

        /// <summary>
        /// 共有数式マスターの数式とセル
        /// </summary>
        private class MasterFormulaAndCell
        {
            /// <summary>
            /// strFormula is the master's formula text and strCell its address: the two inputs
            /// GetSharedFormula needs besides the follower's own address.
            /// </summary>
            public string strFormula = string.Empty;
            public string strCell = string.Empty;
        }

        /// <summary>
        /// 共有数式マスターの辞書を作成する
        /// </summary>
        private Dictionary<uint, MasterFormulaAndCell> CreateSharedMasterFormulaDictionary(WorksheetPart worksheetPart)
        {
            // Maps each shared index on the sheet to its master cell, the single cell of the group
            // whose formula element holds the text. Followers have empty text and are skipped by
            // the first check.
            Dictionary<uint, MasterFormulaAndCell> dicMasterFormula = new Dictionary<uint, MasterFormulaAndCell>();

            foreach (var itemCell in worksheetPart.Worksheet.Descendants<Cell>().ToList())
            {
                if (string.IsNullOrEmpty(itemCell.CellFormula?.Text) == true)
                {
                    continue;
                }

                // 共有数式マスター取得
                if (itemCell.CellFormula.FormulaType != null && itemCell.CellFormula.FormulaType == CellFormulaValues.Shared)
                {
                    if (itemCell.CellFormula?.SharedIndex != null)
                    {
                        MasterFormulaAndCell masterFormulaAndCell = new MasterFormulaAndCell();
                        masterFormulaAndCell.strFormula = itemCell.CellFormula?.Text ?? "";
                        masterFormulaAndCell.strCell    = itemCell.CellReference?.Value ?? "";

                        // Add throws on a repeated shared index, and the run then ends through the
                        // Handle method's catch. A well-formed sheet has one master per index.
                        dicMasterFormula.Add((uint)itemCell.CellFormula?.SharedIndex?.Value, masterFormulaAndCell);
                    }

                }
            }

            return dicMasterFormula;
        }

        /// <summary>
        /// 削除する共有数式マスターを共有しているセルに、通常の数式として自己数式を書く
        /// </summary>
        private void ExpandSharedFormulaDependentCells(List<Cell> cells, Cell masterCell)
        {
            // masterCell is the cell about to be removed. Something happens only when it is the
            // master of a shared group, meaning shared type, an index and non-empty text.
            var masterFormula = masterCell.CellFormula;
            if (masterFormula.FormulaType?.Value != CellFormulaValues.Shared || masterFormula.SharedIndex == null || string.IsNullOrEmpty(masterFormula.Text) == true)
            {
                return;
            }

            // Followers are cells in the list that share the index and have empty formula text;
            // the master is excluded because its text is not empty. Each gets a new plain formula
            // element with its rebuilt text, so the group no longer depends on the master.
            // Example: master A1 holding B1+1, shared down to A3, gives A2 the text B2+1 and A3
            // the text B3+1.
            foreach (var itemCell in cells.Where(e => e.CellFormula?.SharedIndex?.Value == masterFormula.SharedIndex.Value && string.IsNullOrEmpty(e.CellFormula.Text) == true))
            {
                itemCell.CellFormula = new CellFormula(GetSharedFormula(masterCell.CellReference, itemCell.CellReference, masterFormula.Text));
            }
        }

        /// <summary>
        /// チェーン辞書を作成する
        /// </summary>
        private Dictionary<uint, List<CalculationCell>> CreateCalculationCellsDictionary(CalculationChainPart calculationChainPart)
        {
            // Groups the chain's calc cells by sheet id and keeps references to the live elements,
            // so removing a cell's entries only needs that sheet's list. A workbook without a
            // chain part yields an empty dictionary.
            Dictionary<uint, List<CalculationCell>> calculationCellsDictionary = new Dictionary<uint, List<CalculationCell>>();

            uint calcSheetId = 0;
            if (calculationChainPart == null)
            {
                return calculationCellsDictionary;
            }

            var calcCells = calculationChainPart.CalculationChain.Elements<CalculationCell>();
            foreach (var itemCalcCell in calcCells)
            {
                // A calc cell may omit its sheet id, in which case the previous cell's id applies,
                // so the loop carries the last id seen forward. An id that fails to parse also
                // falls back to the previous one. Example: entries (i=1, A1), (A2), (i=2, B1) put
                // A1 and A2 under 1 and B1 under 2, and A2 gets i=1 written explicitly.
                calcSheetId = (!string.IsNullOrEmpty(itemCalcCell.SheetId?.InnerText) && UInt32.TryParse(itemCalcCell.SheetId.InnerText, out uint calcSheetKey) == true) ? calcSheetKey : calcSheetId;
                // 省略されたシートIDは直前のセルのものなので、直前のセルを削除しても変わらないよう明示する
                itemCalcCell.SheetId = (int)calcSheetId;

                // Within each list, entries keep their chain order.
                if (calculationCellsDictionary.ContainsKey(calcSheetId))
                {
                    calculationCellsDictionary[calcSheetId].Add(itemCalcCell);
                }
                else
                {
                    List<CalculationCell> list = new List<CalculationCell>();
                    list.Add(itemCalcCell);
                    calculationCellsDictionary[calcSheetId] = list;
                }
            }

            return calculationCellsDictionary;
        }

        /// <summary>
        /// 共有数式マスターから自己数式を作成する
        /// </summary>
        private class CellRowColumn
        {
            /// <summary>
            /// 1-based row and column numbers, with column A being 1.
            /// </summary>
            public int row;
            public int column;
        }
        /// <summary>
        /// Row and column offset of the current follower from its master. GetSharedFormula sets the
        /// pair and ShiftCellReference reads it during the Regex.Replace that GetSharedFormula
        /// starts; each call overwrites the previous values.
        /// </summary>
        int m_relativeLocationRow;
        int m_relativeLocationColumn;

        /// <summary>
        /// Rebuilds a follower's formula from its shared master by moving every relative reference
        /// by the follower's offset from the master. If either address fails to parse, the result
        /// is an empty string. Example: master B2 holding A1+$C$1 and follower D5 give offsets of 3
        /// rows and 2 columns, so A1 becomes C4, $C$1 stays, and the result is C4+$C$1.
        /// </summary>
        private string GetSharedFormula(string strMasterCell, string strParticularCell, string strMasterFormula)
        {
            CellRowColumn cellRowColumnParticularCell  = new CellRowColumn();
            CellRowColumn cellRowColumnMasterCell      = new CellRowColumn();

            // 共有数式マスターの式のセルを算出する
            if (CellA1FormatToRowColumn(strMasterCell, cellRowColumnMasterCell) == false)
            {
                return string.Empty;
            }

            // 式のセルを算出する
            if (CellA1FormatToRowColumn(strParticularCell, cellRowColumnParticularCell) == false)
            {
                return string.Empty;
            }

            // Offsets are differences of 1-based positions: D5 (row 5, column 4) minus B2 (row 2,
            // column 2) gives 3 rows and 2 columns.
            m_relativeLocationRow    = cellRowColumnParticularCell.row    - cellRowColumnMasterCell.row;
            // The pattern below finds each A1-style reference, with an optional $ before column
            // and row. The lookbehind skips text glued to a letter, digit, underscore, dot or $.
            // The lookahead skips a match followed by a letter, digit, underscore, ( or !, so
            // function names such as LOG10( and sheet names before ! are not taken as cells, while
            // the A1 in Sheet1!A1 is.
            m_relativeLocationColumn = cellRowColumnParticularCell.column - cellRowColumnMasterCell.column;

            // 関数名・シート名は除き、$付きの列行もまとめて取得する
            return Regex.Replace(strMasterFormula, @"(?<![A-Za-z0-9_.$])(\$?)([A-Za-z]+)(\$?)([0-9]+)(?![A-Za-z0-9_(!])", ShiftCellReference);
        }

        /// <summary>
        /// 共有数式マスターの式のセル参照を自己セルの位置にずらす
        /// </summary>
        private string ShiftCellReference(Match match)
        {
            // Match evaluator for the replace in GetSharedFormula. Group 1 is the $ before the
            // column, group 2 the letters, group 3 the $ before the row, and group 4 the digits.
            string strCell = string.Empty;
            string strCellA1Format = string.Empty;

            CellRowColumn cellRowColumn = new CellRowColumn();

            // The reference is parsed without its $ signs, and the signs are put back after
            // shifting.
            strCell = match.Groups[2].Value + match.Groups[4].Value;
            if (CellA1FormatToRowColumn(strCell, cellRowColumn) == false)
            {
                // A reference that cannot be parsed, such as one whose row number is too large for
                // int, is replaced by the error marker text.
                return FORMULAS_GET_SHARED_FORMULA_ERROR;
            }

            // $付き（絶対参照）の列行はずらさない
            cellRowColumn.row    += match.Groups[3].Value == "$" ? 0 : m_relativeLocationRow;
            // Each axis moves on its own, so mixed references work: $A1 keeps column A and moves
            // the row, while A$1 moves the column and keeps row 1.
            cellRowColumn.column += match.Groups[1].Value == "$" ? 0 : m_relativeLocationColumn;

            // After conversion, the row $ goes back in just before the row digits, found by
            // counting back the length of the row number, and the column $ is put in front.
            // Example: $C$1 gives C1, the $ goes in at index 1 to give C$1, and the result is
            // $C$1.
            if (CellRowColumnToA1Format(cellRowColumn, ref strCellA1Format) == false)
            {
                return FORMULAS_GET_SHARED_FORMULA_ERROR;
            }

            // $を列と行の前に戻す
            return match.Groups[1].Value + strCellA1Format.Insert(strCellA1Format.Length - cellRowColumn.row.ToString().Length, match.Groups[3].Value);
        }

        /// <summary>
        /// 行列をA1形式に変換
        /// </summary>
        private bool CellRowColumnToA1Format(CellRowColumn cellRowColumn, ref string strA1Format)
        {
            // Always returns true. A column below 1 gives no letters, only the row digits.
            strA1Format = ColumnNumberToAlpha(cellRowColumn.column) + cellRowColumn.row.ToString();
            return true;
        }

        /// <summary>
        /// A1形式を行列に変換
        /// </summary>
        private bool CellA1FormatToRowColumn(string strCellA1Format, CellRowColumn cellRowColumn)
        {
            MatchCollection matchsA1FormatRow;

            string strColumn    = string.Empty;
            int    iRow         = 0;
            int    iColumn      = 0;

            // Anchored only at the start, so just the leading letters and digits are read: B12
            // gives row 12 and column 2, and a range A1:B2 gives A1.
            matchsA1FormatRow = Regex.Matches(strCellA1Format, "^([A-Za-z]+)([0-9]+)");
            if (matchsA1FormatRow.Count == 0)
            {
                return false;
            }

            // "^([A-Za-z]+)([0-9]+)"なので3個あるはず
            if (matchsA1FormatRow[0].Groups.Count != 3)
            {
                // The whole match plus two groups, so once the pattern has matched this count is
                // 3.
                return false;
            }

            strColumn = matchsA1FormatRow[0].Groups[1].Value;
            // Fails when the digits overflow int.
            if (int.TryParse(matchsA1FormatRow[0].Groups[2].Value, out iRow) == false)
            {
                return false;
            }

            iColumn = ColumnAlphaToNumber(strColumn);

            cellRowColumn.row    = iRow;
            cellRowColumn.column = iColumn;
            return true;
        }

        /// <summary>
        /// Column A1形式を数字に変換
        ///  A～Z        ->   1 ～ 26
        ///  AA～AZ      ->  27 ～ 52
        ///  BA～BZ      ->  53 ～ 78
        ///  ZZ～ZZZ     -> 702 ～ 18,252
        /// </summary>
        private int ColumnAlphaToNumber(string strColumn)
        {
            // Reads the letters as a base-26 number with digits 1 to 26, right to left, each digit
            // being the character code minus 64 (A is 65). Example: AB gives 2*1 + 1*26 = 28.
            int iIndexNumeric = 0;
            int iColumn = 0;
            int iJoin = 1;

            // AA,ABのような2文字の場合は、A→Bのようにalphaの後ろから算出する
            for (int i = strColumn.Length - 1; i >= 0; i--)
            {
                iIndexNumeric = System.Convert.ToInt32(strColumn[i]) - 64;
                iColumn += iIndexNumeric * iJoin;
                iJoin *= 26;            // A→Bのようにひとつあがるごとに、26掛けて考える
            }
            return iColumn;
        }

        /// <summary>
        /// 列番号を表すアルファベット返す
        ///  1 ～ 26     ->  A ～ Z
        /// 27 ～ 52     -> AA ～ AZ
        ///      ・
        ///      ・
        /// </summary>
        private string ColumnNumberToAlpha(int columnNumber)
        {
            // Inverse of ColumnAlphaToNumber for columns from 1 upward; anything below 1 gives an
            // empty string.
            string columnName = string.Empty;

            if (columnNumber < 1)
            {
                return string.Empty;
            }
            // A からしたいので-1 
            columnNumber--;

            // 26で割った商
            int iResult = columnNumber / 26;

            // 26で割った余り
            int iMod = (columnNumber % 26);

            // Subtracting one first makes the remainders 0 to 25 map to A to Z, with the quotient
            // being the number of the prefix column. Example: 28 becomes 27, with quotient 1 and
            // remainder 1; the recursion turns 1 into A, so the result is AB.
            if (iResult > 0)
            {
                // 商が1以上なら再帰
                columnName = ColumnNumberToAlpha(iResult);
            }
            // 65 is the character code of A.
            return columnName + System.Convert.ToChar(iMod + 65).ToString();
        }

        /// <summary>
        /// 外部参照URIの辞書を取得
        /// </summary>
        private Dictionary<int, Uri> GetExternalBookUriIndex(SpreadsheetDocument spreadsheetDocument)
        {
            // Maps 1-based external workbook numbers, as written in formulas such as [1]Sheet1!A1,
            // to the target Uri of that external link. The number comes from the position of the
            // externalReference element in the workbook, so that order is what ties a number to a
            // file.
            Dictionary<int, Uri> dicExternalBookUriIndex = new Dictionary<int, Uri>();

            if (spreadsheetDocument.WorkbookPart?.Workbook.ExternalReferences != null)
            {
                // Relationships of the workbook part keyed by id, so each externalReference's id
                // leads to its external link part.
                var relationshipById = spreadsheetDocument.Package.GetPart(spreadsheetDocument.WorkbookPart.Uri)?.GetRelationships().ToDictionary(e => e.Id, e => e);
                // Loops once per external workbook part and needs externalReferences to hold at
                // least that many elements.
                for (int i = 0; i < spreadsheetDocument.WorkbookPart.ExternalWorkbookParts.Count(); i++)
                {
                    var externalReference = (spreadsheetDocument.WorkbookPart.Workbook.ExternalReferences).ChildElements[i] as ExternalReference;
                    var relationship      = relationshipById[externalReference.Id];
                    // The relationship target is relative to the workbook part, so it is resolved
                    // to an absolute part Uri before being compared with the Uris of the external
                    // workbook parts.
                    var uri               = PackUriHelper.ResolvePartUri(spreadsheetDocument.WorkbookPart.Uri, relationship.TargetUri);
                    // The first external relationship of the external link part carries the path
                    // of the referenced workbook file.
                    var uriTarget         = spreadsheetDocument.WorkbookPart.ExternalWorkbookParts.FirstOrDefault(e => e.Uri.Equals(uri)).ExternalRelationships.FirstOrDefault().Uri;

                    // i counts from 0, while formulas number external workbooks from 1.
                    dicExternalBookUriIndex.Add(i + 1, uriTarget);
                }
            }

            return dicExternalBookUriIndex;
        }

        /// <summary>
        /// 外部参照URIの置き換え
        /// </summary>
        private string GetExternalBookUriFromIndex(string strTarget, Dictionary<int, Uri> dicExternalBookUriIndex)
        {
            int iIndex          = 0;
            Uri uriExtRefUri    = null;
            string strOriginal  = string.Empty;
            string strUri       = string.Empty;
            strOriginal         = strTarget;

            // Null or empty input gives an empty string, so callers always get text back.
            if (string.IsNullOrEmpty(strTarget) == true)
            {
                return string.Empty;
            }

            // 式中の外部参照（[n]シート名!）をそれぞれ置き換える
            strOriginal = Regex.Replace(strTarget, @"'?\[([0-9]+)\]([^!\[\]]*?)'?(!)", matchUri =>
            {
                // Each [n]Sheet! prefix, or its quoted form '[n]Sheet'!, is replaced separately.
                // The pattern captures the number, the sheet name up to ! and the ! itself.
                iIndex = int.Parse(matchUri.Groups[1].ToString());
                // A number with no known workbook keeps its original text.
                if (dicExternalBookUriIndex.TryGetValue(iIndex, out uriExtRefUri) == false)
                {
                    return matchUri.Value;
                }
                // Wraps the last path segment in brackets: a target of data/Book2.xlsx becomes
                // data/[Book2.xlsx].
                strUri = Regex.Replace(uriExtRefUri.OriginalString, @"([^/]+?)$", @"[$1]");
                // The result is always quoted. Example: [1]Sheet1!A1, with 1 mapped to
                // data/Book2.xlsx, becomes 'data/[Book2.xlsx]Sheet1'!A1.
                return "'" + strUri + matchUri.Groups[2]?.ToString() + "'" + matchUri.Groups[3]?.ToString();
            });

            return strOriginal;
        }


        /// <summary>
        /// 通常の入力規則
        /// </summary>
        private void WorksheetDataValidations(CancellationToken token, EnumProceedMode enumProceedMode,
            string strRegularExpressions, EnumValidateMatchItem enumValidateMatchItem, List<int> listSelectedItem, bool isDisplayRemoveResult,
            Worksheet worksheet, string strSheetName, ref long lngItems, ref long lngTreated)
        {
            // Walks the classic data validation rules of one sheet backwards, from the last
            // dataValidations group and its last rule. It numbers each usable rule through the
            // shared lngItems counter and lists or removes it. A rule is usable when its type is
            // decimal, whole, list, date, time, text length or custom and it has a first formula;
            // other rules are skipped without a number.
            string strCell = string.Empty;
            string strProceedKind = string.Empty;
            string strValidateType = string.Empty;
            string strValidateOperation = string.Empty;
            string strValidateFormulas1 = string.Empty;
            string strValidateFormulas2 = string.Empty;
            string strValueMatch = string.Empty;

            // Snapshot lists, so removing elements from the worksheet does not disturb the loops.
            var dataValidations = worksheet.Descendants<DataValidations>().ToList();

            for (int dataValidationsNo = dataValidations.Count - 1; dataValidationsNo >= 0; dataValidationsNo--)
            {
                var dataValidationList = dataValidations[dataValidationsNo].Elements<DataValidation>().ToList();

                for (int dataValidationNo = dataValidationList.Count - 1; dataValidationNo >= 0; dataValidationNo--)
                {
                    // Operator and formulas are cleared for each rule, so a rule without a second
                    // formula does not show the previous rule's value.
                    strValidateOperation  = string.Empty;
                    strValidateFormulas1  = string.Empty;
                    strValidateFormulas2  = string.Empty;
                    // A rule without a type attribute is skipped and not counted.
                    if (dataValidationList[dataValidationNo].Type != null)
                    {
                        strValidateType = ValidateTypeToString(dataValidationList[dataValidationNo].Type);

                        // Each case fills the operator label and the formulas. A continue inside
                        // the switch moves on to the next rule, so a rule lacking a first formula
                        // is not counted.
                        switch (dataValidationList[dataValidationNo].Type.Value)
                        {
                            /// 小数点数
                            case DataValidationValues.Decimal:
                                if (dataValidationList[dataValidationNo].Operator != null)
                                {
                                    strValidateOperation = ValidateOperationToString(dataValidationList[dataValidationNo].Operator);
                                }
                                else
                                {
                                    // A missing operator attribute defaults to the between label
                                    // for decimal, whole, date, time and text-length rules.
                                    strValidateOperation = VALIDATE_OPERATION_BETWEEN;
                                }
                                if (dataValidationList[dataValidationNo].Formula1 == null)
                                {
                                    continue;
                                }
                                strValidateFormulas1 = dataValidationList[dataValidationNo].Formula1.Text;
                                if (dataValidationList[dataValidationNo].Formula2 != null)
                                {
                                    strValidateFormulas2 = dataValidationList[dataValidationNo].Formula2.Text;
                                }
                                break;
                            /// 整数
                            case DataValidationValues.Whole:
                                if (dataValidationList[dataValidationNo].Operator != null)
                                {
                                    strValidateOperation = ValidateOperationToString(dataValidationList[dataValidationNo].Operator);
                                }
                                else
                                {
                                    strValidateOperation = VALIDATE_OPERATION_BETWEEN;
                                }
                                if (dataValidationList[dataValidationNo].Formula1 == null)
                                {
                                    continue;
                                }
                                strValidateFormulas1 = dataValidationList[dataValidationNo].Formula1.Text;
                                if (dataValidationList[dataValidationNo].Formula2 != null)
                                {
                                    strValidateFormulas2 = dataValidationList[dataValidationNo].Formula2.Text;
                                }
                                break;
                            /// リスト
                            case DataValidationValues.List:
                                if (dataValidationList[dataValidationNo].Operator != null)
                                {
                                    strValidateOperation = ValidateOperationToString(dataValidationList[dataValidationNo].Operator);
                                }
                                else
                                {
                                    // List rules default to the none label and never read a second
                                    // formula, and custom rules below do the same.
                                    strValidateOperation = VALIDATE_OPERATION_NONE;
                                }
                                if (dataValidationList[dataValidationNo].Formula1 == null)
                                {
                                    continue;
                                }
                                strValidateFormulas1 = dataValidationList[dataValidationNo].Formula1.Text;
                                break;
                            /// 日付
                            case DataValidationValues.Date:
                                if (dataValidationList[dataValidationNo].Operator != null)
                                {
                                    strValidateOperation = ValidateOperationToString(dataValidationList[dataValidationNo].Operator);
                                }
                                else
                                {
                                    strValidateOperation = VALIDATE_OPERATION_BETWEEN;
                                }
                                if (dataValidationList[dataValidationNo].Formula1 == null)
                                {
                                    continue;
                                }
                                strValidateFormulas1 = dataValidationList[dataValidationNo].Formula1.Text;
                                if (dataValidationList[dataValidationNo].Formula2 != null)
                                {
                                    strValidateFormulas2 = dataValidationList[dataValidationNo].Formula2.Text;
                                }
                                break;
                            /// 時刻
                            case DataValidationValues.Time:
                                if (dataValidationList[dataValidationNo].Operator != null)
                                {
                                    strValidateOperation = ValidateOperationToString(dataValidationList[dataValidationNo].Operator);
                                }
                                else
                                {
                                    strValidateOperation = VALIDATE_OPERATION_BETWEEN;
                                }
                                if (dataValidationList[dataValidationNo].Formula1 == null)
                                {
                                    continue;
                                }
                                strValidateFormulas1 = dataValidationList[dataValidationNo].Formula1.Text;
                                if (dataValidationList[dataValidationNo].Formula2 != null)
                                {
                                    strValidateFormulas2 = dataValidationList[dataValidationNo].Formula2.Text;
                                }
                                break;
                            /// 文字列
                            case DataValidationValues.TextLength:
                                if (dataValidationList[dataValidationNo].Operator != null)
                                {
                                    strValidateOperation = ValidateOperationToString(dataValidationList[dataValidationNo].Operator);
                                }
                                else
                                {
                                    strValidateOperation = VALIDATE_OPERATION_BETWEEN;
                                }
                                if (dataValidationList[dataValidationNo].Formula1 == null)
                                {
                                    continue;
                                }
                                strValidateFormulas1 = dataValidationList[dataValidationNo].Formula1.Text;
                                if (dataValidationList[dataValidationNo].Formula2 != null)
                                {
                                    strValidateFormulas2 = dataValidationList[dataValidationNo].Formula2.Text;
                                }
                                break;
                            /// ユーザー設定
                            // 数式に=COUNTIF($R$5:$S$5, O5)=0を設定して重複する場合はエラーにするなど
                            case DataValidationValues.Custom:
                                if (dataValidationList[dataValidationNo].Operator != null)
                                {
                                    strValidateOperation = ValidateOperationToString(dataValidationList[dataValidationNo].Operator);
                                }
                                else
                                {
                                    strValidateOperation = VALIDATE_OPERATION_NONE;
                                }
                                if (dataValidationList[dataValidationNo].Formula1 == null)
                                {
                                    continue;
                                }
                                strValidateFormulas1 = dataValidationList[dataValidationNo].Formula1.Text;
                                break;
                            // Any other type, including none, is skipped without a number.
                            default:
                                continue;
                        }

                        // From here on the rule is counted and takes the next number.
                        lngItems++;
                        m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);

                        strCell = string.Empty;
                        // sqref holds the covered ranges, shown as their space-separated text,
                        // such as A1:A10 C1.
                        if (dataValidationList[dataValidationNo].SequenceOfReferences != null)
                        {
                            strCell = dataValidationList[dataValidationNo].SequenceOfReferences.ToString() != null ? dataValidationList[dataValidationNo].SequenceOfReferences.ToString() : string.Empty;
                        }

                        // Picks the field the pattern is tested against. With None no branch runs
                        // and strValueMatch keeps its last value.
                        if (enumValidateMatchItem == EnumValidateMatchItem.Formulas1)
                        {
                            strValueMatch = strValidateFormulas1;
                        }
                        else if (enumValidateMatchItem == EnumValidateMatchItem.Formulas2)
                        {
                            strValueMatch = strValidateFormulas2;
                        }
                        else if (enumValidateMatchItem == EnumValidateMatchItem.Operator)
                        {
                            strValueMatch = strValidateOperation;
                        }

                        // List rows carry lngItems, as in TaskFormulas, which a later
                        // RemoveSelectedItems run matches against.
                        if (enumProceedMode == EnumProceedMode.List)
                        {
                            strProceedKind = VALIDATE_LIST_SUCCESS;
                            if (Regex.IsMatch(strValueMatch, strRegularExpressions))
                            {
                                lngTreated++;
                                m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);
                                if (m_CallbackListViewItems != null)
                                {
                                    m_CallbackListViewItems.Invoke(EnumKind.Validate, enumProceedMode,
                                        new string[ELEMENT_NUMBER_VALIDATE] { lngItems.ToString(), strProceedKind, strSheetName, strCell, strValidateType, strValidateOperation, strValidateFormulas1, strValidateFormulas2 }
                                    );
                                }
                            }
                        }
                        else if (enumProceedMode == EnumProceedMode.RemoveRegularExpressions)
                        {
                            strProceedKind = VALIDATE_REMOVE_SUCCESS;
                            if (Regex.IsMatch(strValueMatch, strRegularExpressions))
                            {
                                lngTreated++;
                                m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);
                                try
                                {
                                    // Removes the rule from the sheet and from the snapshot list.
                                    // A failure logs the sheet, range and message and marks the
                                    // row as failed.
                                    dataValidationList[dataValidationNo].Remove();
                                    dataValidationList.Remove(dataValidationList[dataValidationNo]);
                                }
                                catch (Exception e)
                                {
                                    strProceedKind = VALIDATE_REMOVE_ERROR;
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Sheet=", strSheetName));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Cell=", strCell));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                                }
                                if (m_CallbackListViewItems != null)
                                {
                                    if (isDisplayRemoveResult == true)
                                    {
                                        m_CallbackListViewItems.Invoke(EnumKind.Validate, enumProceedMode,
                                            new string[ELEMENT_NUMBER_VALIDATE] { lngTreated.ToString(), strProceedKind, strSheetName, strCell, strValidateType, strValidateOperation, strValidateFormulas1, strValidateFormulas2 }
                                        );
                                    }
                                }
                            }
                        }
                        else if (enumProceedMode == EnumProceedMode.RemoveSelectedItems)
                        {
                            strProceedKind = VALIDATE_REMOVE_SUCCESS;
                            var isSelectedItem = false;
                            // listSelectedItem must be non-null here. Its numbers must come from a
                            // List run over the unchanged workbook, so that the sheet and rule
                            // order is the same.
                            if (listSelectedItem.Count() > 0)
                            {
                                foreach (int item in listSelectedItem)
                                {

                                    if (lngItems == item)
                                    {
                                        isSelectedItem = true;
                                    }
                                }
                            }
                            if (isSelectedItem == true)
                            {
                                lngTreated++;
                                m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);
                                try
                                {
                                    dataValidationList[dataValidationNo].Remove();
                                    dataValidationList.Remove(dataValidationList[dataValidationNo]);
                                }
                                catch (Exception e)
                                {
                                    strProceedKind = VALIDATE_REMOVE_ERROR;
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Sheet=", strSheetName));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Cell=", strCell));
                                    m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                                }
                                if (m_CallbackListViewItems != null)
                                {
                                    if (isDisplayRemoveResult == true)
                                    {
                                        m_CallbackListViewItems.Invoke(EnumKind.Validate, enumProceedMode,
                                            new string[ELEMENT_NUMBER_VALIDATE] { lngTreated.ToString(), strProceedKind, strSheetName, strCell, strValidateType, strValidateOperation, strValidateFormulas1, strValidateFormulas2 }
                                        );
                                    }
                                }
                            }
                        }

                        // An interrupt is honoured after each counted rule, and skipped rules are
                        // passed over with no check.
                        if (token.IsCancellationRequested == true)
                        {
                            break;
                        }
                    }
                }
                // DataValidation要素なし 
                if (dataValidationList.Count == 0)
                {
                    // A dataValidations group whose snapshot list is empty after the loop is
                    // removed from the sheet, so removing a group's last rule takes the group
                    // element with it.
                    dataValidations[dataValidationsNo].Remove();
                    dataValidations.Remove(dataValidations[dataValidationsNo]);
                }
                // Checked per group, so an interrupt stops the walk over the remaining groups.
                if (token.IsCancellationRequested == true)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 機能拡張入力規則に対する操作
        /// </summary>
        private void WorksheetExtensionListDataValidation(CancellationToken token, EnumProceedMode enumProceedMode,
            string strRegularExpressions, EnumValidateMatchItem enumValidateMatchItem, List<int> listSelectedItem, bool isDisplayRemoveResult,
            Worksheet worksheet, string strSheetName, ref long lngItems, ref long lngTreated)
        {
            // <x14:dataValidation>
            var extensionLists = worksheet.Descendants<WorksheetExtensionList>().ToList();
            // Walks the x14 data validation rules kept in the worksheet's extension lists, each
            // level backwards, with the same type checks, numbering and actions as
            // WorksheetDataValidations. After each level it removes containers whose lists are
            // empty, cascading up to the extension list itself.
            for (int iExtensionListNo = extensionLists.Count - 1; iExtensionListNo >= 0; iExtensionListNo--)
            {
                var extensions = extensionLists[iExtensionListNo].Elements<WorksheetExtension>().ToList();

                for (int iExtensionsNo = extensions.Count - 1; iExtensionsNo >= 0; iExtensionsNo--)
                {
                    // Child elements of each extension. Only those with the x14 prefix are
                    // searched for rules.
                    var extensionElements = extensions[iExtensionsNo].Elements().ToList();

                    for (int iExtensionElementNo = extensionElements.Count - 1; iExtensionElementNo >= 0; iExtensionElementNo--)
                    {
                        // prefixが"x14"の場合のみターゲット
                        if (extensionElements[iExtensionElementNo].Prefix == "x14")
                        {
                            // Office2010.Excel.DataValidationが入力規則要素
                            var dataValidationList = extensionElements[iExtensionElementNo].Elements<DocumentFormat.OpenXml.Office2010.Excel.DataValidation>().ToList();
                            // Office2010 rule elements. Their formulas sit in
                            // DataValidationForumla1/2 elements with a Formula child, and their
                            // ranges in a ReferenceSequence child rather than an attribute.
                            for (int iDataValidationNo = dataValidationList.Count - 1; iDataValidationNo >= 0; iDataValidationNo--)
                            {
                                // Declared inside the loop, so every rule starts with empty labels
                                // and an empty match text.
                                string strOperation = string.Empty;
                                string strFormulas1 = string.Empty;
                                string strFormulas2 = string.Empty;
                                string strCell = string.Empty;
                                string strProceedKind = string.Empty;
                                string strType = string.Empty;
                                string strValueMatch = string.Empty;

                                // A rule without a type is skipped and not counted.
                                if (dataValidationList[iDataValidationNo].Type != null)
                                {
                                    strType = ValidateTypeToString(dataValidationList[iDataValidationNo].Type);

                                    switch (dataValidationList[iDataValidationNo].Type.Value)
                                    {
                                        case DataValidationValues.Decimal:
                                            if (dataValidationList[iDataValidationNo].Operator != null)
                                            {
                                                strOperation = ValidateOperationToString(dataValidationList[iDataValidationNo].Operator);
                                            }
                                            else
                                            {
                                                strOperation = VALIDATE_OPERATION_BETWEEN;
                                            }
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla1 == null)
                                            {
                                                continue;
                                            }
                                            strFormulas1 = dataValidationList[iDataValidationNo].DataValidationForumla1.Formula.Text;
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla2 != null)
                                            {
                                                strFormulas2 = dataValidationList[iDataValidationNo].DataValidationForumla2.Formula.Text;
                                            }
                                            break;
                                        case DataValidationValues.Whole:
                                            if (dataValidationList[iDataValidationNo].Operator != null)
                                            {
                                                strOperation = ValidateOperationToString(dataValidationList[iDataValidationNo].Operator);
                                            }
                                            else
                                            {
                                                strOperation = VALIDATE_OPERATION_BETWEEN;
                                            }
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla1 == null)
                                            {
                                                continue;
                                            }
                                            strFormulas1 = dataValidationList[iDataValidationNo].DataValidationForumla1.Formula.Text;
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla2 != null)
                                            {
                                                strFormulas2 = dataValidationList[iDataValidationNo].DataValidationForumla2.Formula.Text;
                                            }
                                            break;
                                        case DataValidationValues.List:
                                            if (dataValidationList[iDataValidationNo].Operator != null)
                                            {
                                                strOperation = ValidateOperationToString(dataValidationList[iDataValidationNo].Operator);
                                            }
                                            else
                                            {
                                                strOperation = VALIDATE_OPERATION_NONE;
                                            }
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla1 == null)
                                            {
                                                continue;
                                            }
                                            strFormulas1 = dataValidationList[iDataValidationNo].DataValidationForumla1.Formula.Text;
                                            break;
                                        case DataValidationValues.Date:
                                            if (dataValidationList[iDataValidationNo].Operator != null)
                                            {
                                                strOperation = ValidateOperationToString(dataValidationList[iDataValidationNo].Operator);
                                            }
                                            else
                                            {
                                                strOperation = VALIDATE_OPERATION_BETWEEN;
                                            }
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla1 == null)
                                            {
                                                continue;
                                            }
                                            strFormulas1 = dataValidationList[iDataValidationNo].DataValidationForumla1.Formula.Text;
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla2 != null)
                                            {
                                                strFormulas2 = dataValidationList[iDataValidationNo].DataValidationForumla2.Formula.Text;
                                            }
                                            break;
                                        case DataValidationValues.Time:
                                            if (dataValidationList[iDataValidationNo].Operator != null)
                                            {
                                                strOperation = ValidateOperationToString(dataValidationList[iDataValidationNo].Operator);
                                            }
                                            else
                                            {
                                                strOperation = VALIDATE_OPERATION_BETWEEN;
                                            }
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla1 == null)
                                            {
                                                continue;
                                            }
                                            strFormulas1 = dataValidationList[iDataValidationNo].DataValidationForumla1.Formula.Text;
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla2 != null)
                                            {
                                                strFormulas2 = dataValidationList[iDataValidationNo].DataValidationForumla2.Formula.Text;
                                            }
                                            break;
                                        case DataValidationValues.TextLength:
                                            if (dataValidationList[iDataValidationNo].Operator != null)
                                            {
                                                strOperation = ValidateOperationToString(dataValidationList[iDataValidationNo].Operator);
                                            }
                                            else
                                            {
                                                strOperation = VALIDATE_OPERATION_BETWEEN;
                                            }
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla1 == null)
                                            {
                                                continue;
                                            }
                                            strFormulas1 = dataValidationList[iDataValidationNo].DataValidationForumla1.Formula.Text;
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla2 != null)
                                            {
                                                strFormulas2 = dataValidationList[iDataValidationNo].DataValidationForumla2.Formula.Text;
                                            }
                                            break;
                                        case DataValidationValues.Custom:
                                            if (dataValidationList[iDataValidationNo].Operator != null)
                                            {
                                                strOperation = ValidateOperationToString(dataValidationList[iDataValidationNo].Operator);
                                            }
                                            else
                                            {
                                                strOperation = VALIDATE_OPERATION_NONE;
                                            }
                                            if (dataValidationList[iDataValidationNo].DataValidationForumla1 == null)
                                            {
                                                continue;
                                            }
                                            strFormulas1 = dataValidationList[iDataValidationNo].DataValidationForumla1.Formula.Text;
                                            break;
                                        // Other types are skipped and not counted, as in the
                                        // classic walker.
                                        default:
                                            continue;
                                    }

                                    // Continues the same counter as the classic rules of this
                                    // sheet and of the sheets before it.
                                    lngItems++;
                                    m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);

                                    strCell = string.Empty;
                                    // The range text of the ReferenceSequence element, such as
                                    // A1:A10.
                                    if (dataValidationList[iDataValidationNo].ReferenceSequence != null)
                                    {
                                        strCell = dataValidationList[iDataValidationNo].ReferenceSequence.Text != null ? dataValidationList[iDataValidationNo].ReferenceSequence.Text : string.Empty;
                                    }

                                    // With None the match text stays empty here, because it is
                                    // reset for each rule.
                                    if (enumValidateMatchItem == EnumValidateMatchItem.Formulas1)
                                    {
                                        strValueMatch = strFormulas1;
                                    }
                                    else if (enumValidateMatchItem == EnumValidateMatchItem.Formulas2)
                                    {
                                        strValueMatch = strFormulas2;
                                    }
                                    else if (enumValidateMatchItem == EnumValidateMatchItem.Operator)
                                    {
                                        strValueMatch = strOperation;
                                    }

                                    // Rows, actions and numbering follow the classic walker
                                    // exactly.
                                    if (enumProceedMode == EnumProceedMode.List)
                                    {
                                        strProceedKind = VALIDATE_LIST_SUCCESS;
                                        if (Regex.IsMatch(strValueMatch, strRegularExpressions))
                                        {
                                            lngTreated++;
                                            m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);
                                            if (m_CallbackListViewItems != null)
                                            {
                                                m_CallbackListViewItems.Invoke(EnumKind.Validate, enumProceedMode,
                                                    new string[ELEMENT_NUMBER_VALIDATE] { lngItems.ToString(), strProceedKind, strSheetName, strCell, strType, strOperation, strFormulas1, strFormulas2 }
                                                );
                                            }
                                        }
                                    }
                                    else if (enumProceedMode == EnumProceedMode.RemoveRegularExpressions)
                                    {
                                        strProceedKind = VALIDATE_REMOVE_SUCCESS;
                                        if (Regex.IsMatch(strValueMatch, strRegularExpressions))
                                        {
                                            lngTreated++;
                                            m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);
                                            try
                                            {
                                                // Removes the x14 rule from the document and drops
                                                // it from the snapshot list.
                                                dataValidationList[iDataValidationNo].Remove();
                                                dataValidationList.Remove(dataValidationList[iDataValidationNo]);
                                            }
                                            catch (Exception e)
                                            {
                                                strProceedKind = VALIDATE_REMOVE_ERROR;
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Sheet=", strSheetName));
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Cell=", strCell));
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                                            }
                                            if (m_CallbackListViewItems != null)
                                            {
                                                if (isDisplayRemoveResult == true)
                                                {
                                                    m_CallbackListViewItems.Invoke(EnumKind.Validate, enumProceedMode,
                                                        new string[ELEMENT_NUMBER_VALIDATE] { lngTreated.ToString(), strProceedKind, strSheetName, strCell, strType, strOperation, strFormulas1, strFormulas2 }
                                                    );
                                                }
                                            }
                                        }
                                    }
                                    else if (enumProceedMode == EnumProceedMode.RemoveSelectedItems)
                                    {
                                        strProceedKind = VALIDATE_REMOVE_SUCCESS;
                                        var isSelectedItem = false;
                                        // listSelectedItem must be non-null, as in the classic
                                        // walker.
                                        if (listSelectedItem.Count() > 0)
                                        {
                                            foreach (int item in listSelectedItem)
                                            {

                                                if (lngItems == item)
                                                {
                                                    isSelectedItem = true;
                                                }
                                            }
                                        }
                                        if (isSelectedItem == true)
                                        {
                                            lngTreated++;
                                            m_CallbackProgress.Invoke(EnumKind.Validate, enumProceedMode, lngItems, lngTreated);
                                            try
                                            {
                                                dataValidationList[iDataValidationNo].Remove();
                                                dataValidationList.Remove(dataValidationList[iDataValidationNo]);
                                            }
                                            catch (Exception e)
                                            {
                                                strProceedKind = VALIDATE_REMOVE_ERROR;
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] {1}", MSG_LOG_ERROR, MSG_LOG_REMOVE_ERROR));
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Sheet=", strSheetName));
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Cell=", strCell));
                                                m_CallbackLogMessage.Invoke(String.Format("[{0}] -> {1} {2}", MSG_LOG_ERROR, "Message=", e.Message));
                                            }
                                            if (m_CallbackListViewItems != null)
                                            {
                                                if (isDisplayRemoveResult == true)
                                                {
                                                    m_CallbackListViewItems.Invoke(EnumKind.Validate, enumProceedMode,
                                                        new string[ELEMENT_NUMBER_VALIDATE] { lngTreated.ToString(), strProceedKind, strSheetName, strCell, strType, strOperation, strFormulas1, strFormulas2 }
                                                    );
                                                }
                                            }
                                        }
                                    }


                                    // Checked once per counted rule.
                                    if (token.IsCancellationRequested == true)
                                    {
                                        break;
                                    }
                                }
                            }
                            // DataValidation要素なし
                            if (dataValidationList.Count == 0)
                            {
                                // An x14 element whose rule list is empty after the loop is
                                // removed from the extension and from its snapshot.
                                extensionElements[iExtensionElementNo].Remove();
                                extensionElements.Remove(extensionElements[iExtensionElementNo]);
                            }
                        }

                        // Checked for each extension child, so an interrupt stops the remaining
                        // children.
                        if (token.IsCancellationRequested == true)
                        {
                            break;
                        }
                    }
                    // WorksheetExtension要素なし
                    if (extensionElements.Count == 0)
                    {
                        // An extension with no children left is removed, so deleting its last rule
                        // leaves no empty wrapper.
                        extensions[iExtensionsNo].Remove();
                        extensions.Remove(extensions[iExtensionsNo]);
                    }

                    if (token.IsCancellationRequested == true)
                    {
                        break;
                    }
                }
                // WorksheetExtensionList要素なし
                if (extensions.Count == 0)
                {
                    // Last level of the cascade: an extension list with no extensions left is
                    // removed as well.
                    extensionLists[iExtensionListNo].Remove();
                    extensionLists.Remove(extensionLists[iExtensionListNo]);
                }

                if (token.IsCancellationRequested == true)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 入力規則 種類を文字列に変換
        /// </summary>
        private string ValidateTypeToString(DataValidationValues type)
        {
            // Maps a rule type to its label. The none type has its own label, and any value not
            // listed gets the unknown label.
            string strType = string.Empty;

            switch (type)
            {
                case DataValidationValues.Decimal: strType = VALIDATE_TYPE_DECIMAL; break;
                case DataValidationValues.Whole: strType = VALIDATE_TYPE_WHOLE; break;
                case DataValidationValues.List: strType = VALIDATE_TYPE_LIST; break;
                case DataValidationValues.Date: strType = VALIDATE_TYPE_DATE; break;
                case DataValidationValues.Time: strType = VALIDATE_TYPE_TIME; break;
                case DataValidationValues.TextLength: strType = VALIDATE_TYPE_TEXTLENGTH; break;
                case DataValidationValues.Custom: strType = VALIDATE_TYPE_CUSTOM; break;
                case DataValidationValues.None: strType = VALIDATE_TYPE_NONE; break;
                default: strType = VALIDATE_TYPE_UNKNOWN; break;
            }

            return strType;
        }

        /// <summary>
        /// 入力規則 種類（演算子）を文字列に変換
        /// </summary>
        private string ValidateOperationToString(DataValidationOperatorValues operationValue)
        {
            // Maps an operator to its label. It is called only when the rule has an operator
            // attribute; otherwise the callers supply the default label themselves.
            string strOperation = string.Empty;

            switch (operationValue)
            {
                case DataValidationOperatorValues.Between: strOperation = VALIDATE_OPERATION_BETWEEN; break;
                case DataValidationOperatorValues.GreaterThan: strOperation = VALIDATE_OPERATION_GREATERTHAN; break;
                case DataValidationOperatorValues.GreaterThanOrEqual: strOperation = VALIDATE_OPERATION_GREATERTHANOREQUAL; break;
                case DataValidationOperatorValues.LessThan: strOperation = VALIDATE_OPERATION_LESSTHAN; break;
                case DataValidationOperatorValues.LessThanOrEqual: strOperation = VALIDATE_OPERATION_LESSTHANOREQUAL; break;
                case DataValidationOperatorValues.NotBetween: strOperation = VALIDATE_OPERATION_NOTBETWEEN; break;
                case DataValidationOperatorValues.NotEqual: strOperation = VALIDATE_OPERATION_NOTEQUAL; break;
                case DataValidationOperatorValues.Equal: strOperation = VALIDATE_OPERATION_EQUAL; break;
                default: strOperation = VALIDATE_OPERATION_UNKNOWN; break;
            }

            return strOperation;
        }
    }
}
