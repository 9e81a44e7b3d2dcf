/*
 * The main window. It owns one ExcelOperationClass, sets its four callbacks and offers the jobs:
 * opening, saving and closing a workbook, listing, removing and unhiding the items of the kind on
 * the selected tab, interrupting a run, saving the log and showing the version and license
 * dialogs. The callbacks come on a worker thread, so each one is invoked on the window's thread and
 * the run waits for it, which keeps the window responsive to the interrupt button; the window is
 * disabled while a run goes and enabled again when it completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ExcelMaintTool
{
    /// <summary>
    /// FormMainクラス
    /// </summary>
    public class FormMain : Form
    {
        private IContainer components;
        private MenuStrip menuStrip;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuFileOpen;
        private ToolStripMenuItem mnuFileSave;
        private ToolStripMenuItem mnuFileClose;
        private ToolStripSeparator mnuFileSeparator;
        private ToolStripMenuItem mnuFileSaveLog;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuHelpLicense;
        private ToolStripMenuItem mnuHelpVersion;
        private Label lblFileName;
        private TabControl tabKind;
        private TabPage tabFormulas;
        private TabPage tabNamed;
        private TabPage tabValidate;
        private ListView lvwFormulas;
        private ListView lvwNamed;
        private ListView lvwValidate;
        private Panel pnlOperation;
        private Label lblPattern;
        private TextBox txtPattern;
        private Label lblMatchItem;
        private ComboBox cmbMatchItem;
        private CheckBox chkDisplayRemoveResult;
        private Button btnList;
        private Button btnRemoveRegularExpressions;
        private Button btnRemoveSelectedItems;
        private Button btnUnHiddenRegularExpressions;
        private Button btnUnHiddenSelectedItems;
        private Button btnInterrupt;
        private Label lblProgress;
        private TextBox txtLog;

        /// <summary>
        /// 一覧の列名（ExcelOperationClassが送る項目の順）
        /// </summary>
        private static readonly string[] FORMULAS_COLUMN_NAMES  = { "No.", "処理", "シート", "セル", "種類", "数式" };
        private static readonly string[] NAMED_COLUMN_NAMES     = { "No.", "処理", "表示", "名前", "参照範囲" };
        private static readonly string[] VALIDATE_COLUMN_NAMES  = { "No.", "処理", "シート", "セル", "種類", "演算子", "数式1", "数式2" };

        /// <summary>
        /// 処理メンバー
        /// </summary>
        private ExcelOperationClass m_ExcelOperation = new ExcelOperationClass();   // Excel操作
        /// <summary>
        /// Indexed by the integer value of EnumKind, so its order must match both the tab order and
        /// the enum: StartProcess and the callbacks use (int)enumKind as the index, and
        /// StartProcess gets the kind by casting the tab index.
        /// </summary>
        private ListView[] m_ListViews;                                             // 種類（EnumKind）ごとの一覧

        /// <summary>
        /// InitializeComponent must run first, because every control field is null until it does
        /// and the column setup below reads three of them. The callbacks are set here, before any
        /// job can be started from the window.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();

            // 種類ごとの一覧の列を設定する
            m_ListViews = new ListView[] { lvwFormulas, lvwNamed, lvwValidate };
            // The column counts come from the operation object and the name arrays only label
            // them, so a count larger than its array makes SetListViewColumns throw
            // IndexOutOfRangeException while the window is built.
            SetListViewColumns(lvwFormulas, FORMULAS_COLUMN_NAMES, m_ExcelOperation.GetFormulasColumns());
            SetListViewColumns(lvwNamed, NAMED_COLUMN_NAMES, m_ExcelOperation.GetNamedColumns());
            SetListViewColumns(lvwValidate, VALIDATE_COLUMN_NAMES, m_ExcelOperation.GetValidateColumns());
            // Selecting the first entry keeps SelectedIndex from staying at -1; otherwise
            // StartProcess would compute -1 + 1 = 0 and pass that value as the match item.
            cmbMatchItem.SelectedIndex = 0;

            // コールバックを設定する
            m_ExcelOperation.SetCallbackProgress(ExcelOperation_Progress);
            m_ExcelOperation.SetCallbackListViewItems(ExcelOperation_ListViewItems);
            m_ExcelOperation.SetCallbackLogMessage(ExcelOperation_LogMessage);
            m_ExcelOperation.SetCallbackProcessCompleted(ExcelOperation_ProcessCompleted);
        }

        /// <summary>
        /// 一覧の列を設定する
        /// </summary>
        private void SetListViewColumns(ListView listView, string[] strColumnNames, int iColumns)
        {
            // Adds the first iColumns names, each 100 pixels wide; a count of zero adds no
            // columns, and any names past the count are ignored.
            for (int i = 0; i < iColumns; i++)
            {
                listView.Columns.Add(strColumnNames[i], 100);
            }
        }

        /// <summary>
        /// ファイルを開く
        /// （開いているファイルは先に閉じる）
        /// </summary>
        internal void OpenBook(string strFileName)
        {
            // CloseBook returns nothing and reports its own failure, so the open is attempted even
            // when that close failed; when the close succeeds, the label and all three lists are
            // reset before the new book is read.
            CloseBook();

            // On failure the label stays at the bare caption set by CloseBook and the lists stay
            // empty, so the window shows no book.
            ExcelOperationClass.EnumReturnCode enumRet = m_ExcelOperation.OpenExcelBook(strFileName);
            if (enumRet != ExcelOperationClass.EnumReturnCode.Success)
            {
                ShowError("ファイルを開けませんでした。", strFileName, enumRet);
                return;
            }

            lblFileName.Text = "ファイル： " + m_ExcelOperation.GetOpenedFileName();
        }

        /// <summary>
        /// ファイルを閉じる
        /// </summary>
        private void CloseBook()
        {
            // The name is read before closing so that an error message can still name the file the
            // failed close was about.
            string strFileName = m_ExcelOperation.GetOpenedFileName();

            ExcelOperationClass.EnumReturnCode enumRet = m_ExcelOperation.CloseExcelBook();
            if (enumRet != ExcelOperationClass.EnumReturnCode.Success)
            {
                ShowError("ファイルを閉じれませんでした。", strFileName, enumRet);
                return;
            }

            // The label and lists are reset only after a successful close; on failure the old rows
            // and file name stay visible.
            lblFileName.Text = "ファイル：";
            foreach (ListView listView in m_ListViews)
            {
                listView.Items.Clear();
            }
        }

        /// <summary>
        /// ログを保存する
        /// </summary>
        internal void SaveLog(string strFileName)
        {
            try
            {
                // WriteAllText creates the file or overwrites an existing one. Any exception is
                // shown only in a message box and is not appended to the log.
                File.WriteAllText(strFileName, txtLog.Text);
            }
            catch (Exception e)
            {
                MessageBox.Show("ログを保存できませんでした。" + "\r\n" + e.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// ファイルが開かれているかを確認する
        /// （開かれていない場合は警告を表示する）
        /// </summary>
        private bool CheckFileOpen()
        {
            // Shows the warning itself, so callers only need to return when this is false.
            if (m_ExcelOperation.IsFileOpen() == false)
            {
                MessageBox.Show("ファイルが開かれていません。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// エラーをログとメッセージボックスに表示する
        /// </summary>
        private void ShowError(string strMessage, string strFileName, ExcelOperationClass.EnumReturnCode enumRet)
        {
            // Writes the same failure twice: to the log and to a dialog. For example, a failed
            // save of book.xlsx gives the log line "[<MSG_LOG_ERROR>] book.xlsx ファイルを保存できませんでした。
            // (<code name>)", with the enum formatted by its member name.
            AppendLog(String.Format("[{0}] {1} {2} ({3})", ExcelOperationClass.MSG_LOG_ERROR, strFileName, strMessage, enumRet));
            MessageBox.Show(strMessage + "\r\n" + "(Code: " + enumRet + ")", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// ログを追加する
        /// </summary>
        private void AppendLog(string strLogMessage)
        {
            txtLog.AppendText(strLogMessage + Environment.NewLine);
        }

        /// <summary>
        /// 選択中のタブの種類に対して処理を開始する
        /// </summary>
        private void StartProcess(ExcelOperationClass.EnumProceedMode enumProceedMode)
        {
            if (CheckFileOpen() == false)
            {
                return;
            }

            // タブの並びはEnumKindの並び
            ExcelOperationClass.EnumKind enumKind = (ExcelOperationClass.EnumKind)tabKind.SelectedIndex;
            ListView listView = m_ListViews[(int)enumKind];

            // 選択項目のNo.を取得し、一覧をクリアする
            List<int> listSelectedItem = new List<int>();
            // The No. column is the row's first text, which the list-items callback fills from
            // strItems[0]. int.Parse throws if that text is not an integer. The numbers must be
            // read before the Clear below, because clearing drops the selection.
            foreach (ListViewItem item in listView.SelectedItems)
            {
                listSelectedItem.Add(int.Parse(item.Text));
            }
            listView.Items.Clear();

            // 処理中は一覧の再描画を止める（処理終了コールバックで再開する）
            listView.BeginUpdate();

            // Disabled before the handler is called, so the menu and the buttons cannot start a
            // second job or close the book while this one runs.
            SetControlsEnabled(false);

            switch (enumKind)
            {
                case ExcelOperationClass.EnumKind.Formulas:
                    m_ExcelOperation.HandleFormulas(enumProceedMode, txtPattern.Text, listSelectedItem, chkDisplayRemoveResult.Checked);
                    break;
                case ExcelOperationClass.EnumKind.Named:
                    m_ExcelOperation.HandleNamed(enumProceedMode, txtPattern.Text, listSelectedItem, chkDisplayRemoveResult.Checked);
                    break;
                // Worked example of the +1 below: "数式1" at index 0 is sent as value 1, "数式2" as 2
                // and "演算子" as 3.
                case ExcelOperationClass.EnumKind.Validate:
                    // 照合項目の並びはEnumValidateMatchItemのNoneの次から
                    m_ExcelOperation.HandleValidate(enumProceedMode, txtPattern.Text, (ExcelOperationClass.EnumValidateMatchItem)(cmbMatchItem.SelectedIndex + 1),
                        listSelectedItem, chkDisplayRemoveResult.Checked);
                    break;
            }
        }

        /// <summary>
        /// 処理中は中断ボタン以外を無効にする
        /// </summary>
        private void SetControlsEnabled(bool isEnabled)
        {
            // Only the menu and the operation panel are switched; the tabs, the lists and the log
            // stay usable. The interrupt button always takes the opposite state.
            menuStrip.Enabled = isEnabled;
            pnlOperation.Enabled = isEnabled;
            btnInterrupt.Enabled = !isEnabled;
        }

        /// <summary>
        /// 進行状況コールバック（作業スレッドから呼ばれる）
        /// </summary>
        private void ExcelOperation_Progress(ExcelOperationClass.EnumKind enumKind, ExcelOperationClass.EnumProceedMode enumProceedMode, long lngItems, long lngTreated)
        {
            // Invoke blocks the caller until the label is set on the window's thread. For example,
            // 3 of 10 items treated shows "進行状況： 3 / 10".
            Invoke((Action)(() => { lblProgress.Text = String.Format("進行状況： {0} / {1}", lngTreated, lngItems); }));
        }

        /// <summary>
        /// 表示アイテムコールバック（作業スレッドから呼ばれる）
        /// </summary>
        private void ExcelOperation_ListViewItems(ExcelOperationClass.EnumKind enumKind, ExcelOperationClass.EnumProceedMode enumProceedMode, string[] strItems)
        {
            // Each callback adds exactly one row, built from strItems in the order of the kind's
            // columns. The row goes to the list of the reported kind, whichever tab is selected at
            // that moment.
            Invoke((Action)(() => { m_ListViews[(int)enumKind].Items.Add(new ListViewItem(strItems)); }));
        }

        /// <summary>
        /// 処理メッセージコールバック（作業スレッドから呼ばれる）
        /// </summary>
        private void ExcelOperation_LogMessage(string strLogMessage)
        {
            // Runs AppendLog on the window's thread, so log lines keep the order in which the
            // calls arrive.
            Invoke((Action)(() => { AppendLog(strLogMessage); }));
        }

        /// <summary>
        /// 処理終了コールバック
        /// </summary>
        private void ExcelOperation_ProcessCompleted(ExcelOperationClass.EnumKind enumKind, ExcelOperationClass.EnumProceedMode enumProceedMode, string strRegularExpressions,
            ExcelOperationClass.EnumValidateMatchItem enumValidateMatchItem, List<int> listSelectedItem, ExcelOperationClass.EnumReturnCode enumReturnCode)
        {
            // Invoke keeps this correct whether or not the caller is the window's thread. Of the
            // parameters, only the kind is used, to find the list whose update StartProcess froze;
            // the return code is not shown here.
            Invoke((Action)(() =>
            {
                m_ListViews[(int)enumKind].EndUpdate();
                SetControlsEnabled(true);
            }));
        }

        /// <summary>
        /// メニュー ファイル 開くのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileOpen_Click(object sender, EventArgs e)
        {
            // A null or empty name means the dialog was cancelled, and the current book stays
            // open.
            string strFileName = GeneralFunctionClass.SelectOpeningFileName();
            if (string.IsNullOrEmpty(strFileName) == false)
            {
                OpenBook(strFileName);
            }
        }

        /// <summary>
        /// メニュー ファイル 保存のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileSave_Click(object sender, EventArgs e)
        {
            if (CheckFileOpen() == false)
            {
                return;
            }

            // Save failures are reported with the opened file's name; nothing is shown on success.
            ExcelOperationClass.EnumReturnCode enumRet = m_ExcelOperation.SaveExcelBook();
            if (enumRet != ExcelOperationClass.EnumReturnCode.Success)
            {
                ShowError("ファイルを保存できませんでした。", m_ExcelOperation.GetOpenedFileName(), enumRet);
            }
        }

        /// <summary>
        /// メニュー ファイル 閉じるのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileClose_Click(object sender, EventArgs e)
        {
            CloseBook();
        }

        /// <summary>
        /// メニュー ファイル ログを保存のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileSaveLog_Click(object sender, EventArgs e)
        {
            // The proposed log name is the book's path with its extension replaced. For example,
            // C:\work\book.xlsx becomes C:\work\book.log.
            string strFileName = GeneralFunctionClass.SelectSavingFileName(Path.ChangeExtension(m_ExcelOperation.GetOpenedFileName(), ".log"));
            if (string.IsNullOrEmpty(strFileName) == false)
            {
                SaveLog(strFileName);
            }
        }

        /// <summary>
        /// メニュー ヘルプ ライセンス登録のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuHelpLicense_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once ShowDialog returns, so each click builds a
            // fresh dialog.
            using (FormLicense formLicense = new FormLicense())
            {
                formLicense.ShowDialog(this);
            }
        }

        /// <summary>
        /// メニュー ヘルプ バージョン情報のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuHelpVersion_Click(object sender, EventArgs e)
        {
            using (FormVersion formVersion = new FormVersion())
            {
                formVersion.ShowDialog(this);
            }
        }

        /// <summary>
        /// タブの切り替えイベント
        /// （再表示は名前の定義のみ、照合項目はデータの入力規則のみ）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // These match the designer's starting state for the first tab: both unhide buttons and
            // the match-item box begin disabled.
            btnUnHiddenRegularExpressions.Enabled = (tabKind.SelectedTab == tabNamed);
            btnUnHiddenSelectedItems.Enabled = (tabKind.SelectedTab == tabNamed);
            cmbMatchItem.Enabled = (tabKind.SelectedTab == tabValidate);
        }

        /// <summary>
        /// 一覧表示ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnList_Click(object sender, EventArgs e)
        {
            // Each button below differs only in the mode it passes; the tab chooses the kind.
            StartProcess(ExcelOperationClass.EnumProceedMode.List);
        }

        /// <summary>
        /// 正規表現で削除ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemoveRegularExpressions_Click(object sender, EventArgs e)
        {
            StartProcess(ExcelOperationClass.EnumProceedMode.RemoveRegularExpressions);
        }

        /// <summary>
        /// 選択項目を削除ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemoveSelectedItems_Click(object sender, EventArgs e)
        {
            StartProcess(ExcelOperationClass.EnumProceedMode.RemoveSelectedItems);
        }

        /// <summary>
        /// 正規表現で再表示ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUnHiddenRegularExpressions_Click(object sender, EventArgs e)
        {
            StartProcess(ExcelOperationClass.EnumProceedMode.UnHiddenRegularExpressions);
        }

        /// <summary>
        /// 選択項目を再表示ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUnHiddenSelectedItems_Click(object sender, EventArgs e)
        {
            StartProcess(ExcelOperationClass.EnumProceedMode.UnHiddenSelectedItems);
        }

        /// <summary>
        /// 中断ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInterrupt_Click(object sender, EventArgs e)
        {
            // Only requests the stop; the controls come back when the completion callback runs.
            m_ExcelOperation.Interrupt();
        }

        /// <summary>
        /// FormClosingイベント（処理を中断し、ファイルを閉じる）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is never cancelled. The run is asked to stop before the book is closed, and
            // the close result is ignored because the window is going away.
            m_ExcelOperation.Interrupt();
            m_ExcelOperation.CloseExcelBook();
        }

        /// <summary>
        /// Releases the designer container when one exists, then lets Form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls in the layout that the code above depends on: the tabs are added as
        /// Formulas, Named, Validate to match m_ListViews and EnumKind, the match items are listed
        /// in the order of the +1 mapping, and the interrupt button starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.mnuFile = new ToolStripMenuItem();
            this.mnuFileOpen = new ToolStripMenuItem();
            this.mnuFileSave = new ToolStripMenuItem();
            this.mnuFileClose = new ToolStripMenuItem();
            this.mnuFileSeparator = new ToolStripSeparator();
            this.mnuFileSaveLog = new ToolStripMenuItem();
            this.mnuHelp = new ToolStripMenuItem();
            this.mnuHelpLicense = new ToolStripMenuItem();
            this.mnuHelpVersion = new ToolStripMenuItem();
            this.lblFileName = new Label();
            this.tabKind = new TabControl();
            this.tabFormulas = new TabPage();
            this.lvwFormulas = new ListView();
            this.tabNamed = new TabPage();
            this.lvwNamed = new ListView();
            this.tabValidate = new TabPage();
            this.lvwValidate = new ListView();
            this.pnlOperation = new Panel();
            this.lblPattern = new Label();
            this.txtPattern = new TextBox();
            this.lblMatchItem = new Label();
            this.cmbMatchItem = new ComboBox();
            this.chkDisplayRemoveResult = new CheckBox();
            this.btnList = new Button();
            this.btnRemoveRegularExpressions = new Button();
            this.btnRemoveSelectedItems = new Button();
            this.btnUnHiddenRegularExpressions = new Button();
            this.btnUnHiddenSelectedItems = new Button();
            this.btnInterrupt = new Button();
            this.lblProgress = new Label();
            this.txtLog = new TextBox();
            this.menuStrip.SuspendLayout();
            this.tabKind.SuspendLayout();
            this.tabFormulas.SuspendLayout();
            this.tabNamed.SuspendLayout();
            this.tabValidate.SuspendLayout();
            this.pnlOperation.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.mnuFile, this.mnuHelp });
            this.menuStrip.Location = new Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new Size(884, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new ToolStripItem[] { this.mnuFileOpen, this.mnuFileSave, this.mnuFileClose, this.mnuFileSeparator, this.mnuFileSaveLog });
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Text = "ファイル(&F)";
            // 
            // mnuFileOpen
            // 
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.Text = "開く(&O)...";
            this.mnuFileOpen.Click += new EventHandler(this.mnuFileOpen_Click);
            // 
            // mnuFileSave
            // 
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.Text = "保存(&S)";
            this.mnuFileSave.Click += new EventHandler(this.mnuFileSave_Click);
            // 
            // mnuFileClose
            // 
            this.mnuFileClose.Name = "mnuFileClose";
            this.mnuFileClose.Text = "閉じる(&C)";
            this.mnuFileClose.Click += new EventHandler(this.mnuFileClose_Click);
            // 
            // mnuFileSeparator
            // 
            this.mnuFileSeparator.Name = "mnuFileSeparator";
            // 
            // mnuFileSaveLog
            // 
            this.mnuFileSaveLog.Name = "mnuFileSaveLog";
            this.mnuFileSaveLog.Text = "ログを保存(&L)...";
            this.mnuFileSaveLog.Click += new EventHandler(this.mnuFileSaveLog_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new ToolStripItem[] { this.mnuHelpLicense, this.mnuHelpVersion });
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Text = "ヘルプ(&H)";
            // 
            // mnuHelpLicense
            // 
            this.mnuHelpLicense.Name = "mnuHelpLicense";
            this.mnuHelpLicense.Text = "ライセンス登録(&R)...";
            this.mnuHelpLicense.Click += new EventHandler(this.mnuHelpLicense_Click);
            // 
            // mnuHelpVersion
            // 
            this.mnuHelpVersion.Name = "mnuHelpVersion";
            this.mnuHelpVersion.Text = "バージョン情報(&A)...";
            this.mnuHelpVersion.Click += new EventHandler(this.mnuHelpVersion_Click);
            // 
            // lblFileName
            // 
            this.lblFileName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblFileName.AutoEllipsis = true;
            this.lblFileName.Location = new Point(12, 30);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new Size(860, 20);
            this.lblFileName.TabIndex = 1;
            this.lblFileName.Text = "ファイル：";
            // 
            // tabKind
            // 
            this.tabKind.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabKind.Controls.Add(this.tabFormulas);
            this.tabKind.Controls.Add(this.tabNamed);
            this.tabKind.Controls.Add(this.tabValidate);
            this.tabKind.Location = new Point(12, 54);
            this.tabKind.Name = "tabKind";
            this.tabKind.SelectedIndex = 0;
            this.tabKind.Size = new Size(860, 300);
            this.tabKind.TabIndex = 2;
            this.tabKind.SelectedIndexChanged += new EventHandler(this.tabKind_SelectedIndexChanged);
            // 
            // tabFormulas
            // 
            this.tabFormulas.Controls.Add(this.lvwFormulas);
            this.tabFormulas.Name = "tabFormulas";
            this.tabFormulas.Padding = new Padding(3);
            this.tabFormulas.TabIndex = 0;
            this.tabFormulas.Text = "数式";
            this.tabFormulas.UseVisualStyleBackColor = true;
            // 
            // lvwFormulas
            // 
            this.lvwFormulas.Dock = DockStyle.Fill;
            this.lvwFormulas.FullRowSelect = true;
            this.lvwFormulas.GridLines = true;
            this.lvwFormulas.HideSelection = false;
            this.lvwFormulas.Name = "lvwFormulas";
            this.lvwFormulas.TabIndex = 0;
            this.lvwFormulas.UseCompatibleStateImageBehavior = false;
            this.lvwFormulas.View = View.Details;
            // 
            // tabNamed
            // 
            this.tabNamed.Controls.Add(this.lvwNamed);
            this.tabNamed.Name = "tabNamed";
            this.tabNamed.Padding = new Padding(3);
            this.tabNamed.TabIndex = 1;
            this.tabNamed.Text = "名前の定義";
            this.tabNamed.UseVisualStyleBackColor = true;
            // 
            // lvwNamed
            // 
            this.lvwNamed.Dock = DockStyle.Fill;
            this.lvwNamed.FullRowSelect = true;
            this.lvwNamed.GridLines = true;
            this.lvwNamed.HideSelection = false;
            this.lvwNamed.Name = "lvwNamed";
            this.lvwNamed.TabIndex = 0;
            this.lvwNamed.UseCompatibleStateImageBehavior = false;
            this.lvwNamed.View = View.Details;
            // 
            // tabValidate
            // 
            this.tabValidate.Controls.Add(this.lvwValidate);
            this.tabValidate.Name = "tabValidate";
            this.tabValidate.Padding = new Padding(3);
            this.tabValidate.TabIndex = 2;
            this.tabValidate.Text = "データの入力規則";
            this.tabValidate.UseVisualStyleBackColor = true;
            // 
            // lvwValidate
            // 
            this.lvwValidate.Dock = DockStyle.Fill;
            this.lvwValidate.FullRowSelect = true;
            this.lvwValidate.GridLines = true;
            this.lvwValidate.HideSelection = false;
            this.lvwValidate.Name = "lvwValidate";
            this.lvwValidate.TabIndex = 0;
            this.lvwValidate.UseCompatibleStateImageBehavior = false;
            this.lvwValidate.View = View.Details;
            // 
            // pnlOperation
            // 
            this.pnlOperation.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlOperation.Controls.Add(this.lblPattern);
            this.pnlOperation.Controls.Add(this.txtPattern);
            this.pnlOperation.Controls.Add(this.lblMatchItem);
            this.pnlOperation.Controls.Add(this.cmbMatchItem);
            this.pnlOperation.Controls.Add(this.chkDisplayRemoveResult);
            this.pnlOperation.Controls.Add(this.btnList);
            this.pnlOperation.Controls.Add(this.btnRemoveRegularExpressions);
            this.pnlOperation.Controls.Add(this.btnRemoveSelectedItems);
            this.pnlOperation.Controls.Add(this.btnUnHiddenRegularExpressions);
            this.pnlOperation.Controls.Add(this.btnUnHiddenSelectedItems);
            this.pnlOperation.Location = new Point(12, 360);
            this.pnlOperation.Name = "pnlOperation";
            this.pnlOperation.Size = new Size(734, 70);
            this.pnlOperation.TabIndex = 3;
            // 
            // lblPattern
            // 
            this.lblPattern.AutoSize = true;
            this.lblPattern.Location = new Point(0, 9);
            this.lblPattern.Name = "lblPattern";
            this.lblPattern.TabIndex = 0;
            this.lblPattern.Text = "正規表現：";
            // 
            // txtPattern
            // 
            this.txtPattern.Location = new Point(75, 6);
            this.txtPattern.Name = "txtPattern";
            this.txtPattern.Size = new Size(300, 23);
            this.txtPattern.TabIndex = 1;
            // 
            // lblMatchItem
            // 
            this.lblMatchItem.AutoSize = true;
            this.lblMatchItem.Location = new Point(390, 9);
            this.lblMatchItem.Name = "lblMatchItem";
            this.lblMatchItem.TabIndex = 2;
            this.lblMatchItem.Text = "照合項目：";
            // 
            // cmbMatchItem
            // 
            this.cmbMatchItem.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMatchItem.Enabled = false;
            this.cmbMatchItem.Items.AddRange(new object[] { "数式1", "数式2", "演算子" });
            this.cmbMatchItem.Location = new Point(465, 6);
            this.cmbMatchItem.Name = "cmbMatchItem";
            this.cmbMatchItem.Size = new Size(100, 23);
            this.cmbMatchItem.TabIndex = 3;
            // 
            // chkDisplayRemoveResult
            // 
            this.chkDisplayRemoveResult.AutoSize = true;
            this.chkDisplayRemoveResult.Checked = true;
            this.chkDisplayRemoveResult.CheckState = CheckState.Checked;
            this.chkDisplayRemoveResult.Location = new Point(585, 8);
            this.chkDisplayRemoveResult.Name = "chkDisplayRemoveResult";
            this.chkDisplayRemoveResult.TabIndex = 4;
            this.chkDisplayRemoveResult.Text = "処理結果を表示";
            this.chkDisplayRemoveResult.UseVisualStyleBackColor = true;
            // 
            // btnList
            // 
            this.btnList.Location = new Point(0, 38);
            this.btnList.Name = "btnList";
            this.btnList.Size = new Size(140, 28);
            this.btnList.TabIndex = 5;
            this.btnList.Text = "一覧表示";
            this.btnList.UseVisualStyleBackColor = true;
            this.btnList.Click += new EventHandler(this.btnList_Click);
            // 
            // btnRemoveRegularExpressions
            // 
            this.btnRemoveRegularExpressions.Location = new Point(146, 38);
            this.btnRemoveRegularExpressions.Name = "btnRemoveRegularExpressions";
            this.btnRemoveRegularExpressions.Size = new Size(140, 28);
            this.btnRemoveRegularExpressions.TabIndex = 6;
            this.btnRemoveRegularExpressions.Text = "正規表現で削除";
            this.btnRemoveRegularExpressions.UseVisualStyleBackColor = true;
            this.btnRemoveRegularExpressions.Click += new EventHandler(this.btnRemoveRegularExpressions_Click);
            // 
            // btnRemoveSelectedItems
            // 
            this.btnRemoveSelectedItems.Location = new Point(292, 38);
            this.btnRemoveSelectedItems.Name = "btnRemoveSelectedItems";
            this.btnRemoveSelectedItems.Size = new Size(140, 28);
            this.btnRemoveSelectedItems.TabIndex = 7;
            this.btnRemoveSelectedItems.Text = "選択項目を削除";
            this.btnRemoveSelectedItems.UseVisualStyleBackColor = true;
            this.btnRemoveSelectedItems.Click += new EventHandler(this.btnRemoveSelectedItems_Click);
            // 
            // btnUnHiddenRegularExpressions
            // 
            this.btnUnHiddenRegularExpressions.Enabled = false;
            this.btnUnHiddenRegularExpressions.Location = new Point(438, 38);
            this.btnUnHiddenRegularExpressions.Name = "btnUnHiddenRegularExpressions";
            this.btnUnHiddenRegularExpressions.Size = new Size(140, 28);
            this.btnUnHiddenRegularExpressions.TabIndex = 8;
            this.btnUnHiddenRegularExpressions.Text = "正規表現で再表示";
            this.btnUnHiddenRegularExpressions.UseVisualStyleBackColor = true;
            this.btnUnHiddenRegularExpressions.Click += new EventHandler(this.btnUnHiddenRegularExpressions_Click);
            // 
            // btnUnHiddenSelectedItems
            // 
            this.btnUnHiddenSelectedItems.Enabled = false;
            this.btnUnHiddenSelectedItems.Location = new Point(584, 38);
            this.btnUnHiddenSelectedItems.Name = "btnUnHiddenSelectedItems";
            this.btnUnHiddenSelectedItems.Size = new Size(140, 28);
            this.btnUnHiddenSelectedItems.TabIndex = 9;
            this.btnUnHiddenSelectedItems.Text = "選択項目を再表示";
            this.btnUnHiddenSelectedItems.UseVisualStyleBackColor = true;
            this.btnUnHiddenSelectedItems.Click += new EventHandler(this.btnUnHiddenSelectedItems_Click);
            // 
            // btnInterrupt
            // 
            this.btnInterrupt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnInterrupt.Enabled = false;
            this.btnInterrupt.Location = new Point(752, 398);
            this.btnInterrupt.Name = "btnInterrupt";
            this.btnInterrupt.Size = new Size(120, 28);
            this.btnInterrupt.TabIndex = 4;
            this.btnInterrupt.Text = "中断";
            this.btnInterrupt.UseVisualStyleBackColor = true;
            this.btnInterrupt.Click += new EventHandler(this.btnInterrupt_Click);
            // 
            // lblProgress
            // 
            this.lblProgress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new Point(12, 436);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.TabIndex = 5;
            this.lblProgress.Text = "進行状況：";
            // 
            // txtLog
            // 
            this.txtLog.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLog.Location = new Point(12, 458);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = ScrollBars.Vertical;
            this.txtLog.Size = new Size(860, 150);
            this.txtLog.TabIndex = 6;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(884, 620);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.btnInterrupt);
            this.Controls.Add(this.pnlOperation);
            this.Controls.Add(this.tabKind);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.menuStrip);
            this.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormMain";
            this.Text = "Excel Maintenance Tool";
            this.FormClosing += new FormClosingEventHandler(this.FormMain_FormClosing);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.tabKind.ResumeLayout(false);
            this.tabFormulas.ResumeLayout(false);
            this.tabNamed.ResumeLayout(false);
            this.tabValidate.ResumeLayout(false);
            this.pnlOperation.ResumeLayout(false);
            this.pnlOperation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
