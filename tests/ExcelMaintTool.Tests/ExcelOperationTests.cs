/*
 * Runs ExcelOperationClass end to end on a fresh workbook from TestBook, checking rows, progress,
 * log lines and what a save leaves in the file. Runner opens the book with all four callbacks set
 * and starts one run. It then blocks until the completion callback fires and returns the rows that
 * the list-view callback produced. Tests compare those rows, mostly joined without their number.
 * Each test gets its own file, deleted on Dispose. Tests that check a save reopen that file in a
 * second Runner after the first has closed it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Xunit;
using static ExcelMaintTool.ExcelOperationClass;

namespace ExcelMaintTool.Tests
{
    /// <summary>
    /// Drives ExcelOperationClass with its four callbacks set, as FormMain sets them, and waits for
    /// each run to complete.
    /// </summary>
    sealed class Runner : IDisposable
    {
        /// <summary>
        /// Opened in the constructor and closed in Dispose, so each Runner holds one open book.
        /// </summary>
        public readonly ExcelOperationClass Excel = new ExcelOperationClass();
        /// <summary>
        /// Every log line in arrival order. It becomes the failure text when a run times out, and
        /// it lets tests check the last line a run wrote.
        /// </summary>
        public readonly List<string> Log = new List<string>();
        /// <summary>
        /// Items and Treated hold the last progress report, overwritten by each callback, so after
        /// a run they give its final counts. For example, listing with pattern TODAY ends at 6
        /// items and 1 treated.
        /// </summary>
        public long Items;
        public long Treated;
        /// <summary>
        /// Runs inside every progress callback, on whichever thread raised it; one test uses it to
        /// call Interrupt while a run is under way.
        /// </summary>
        public Action OnProgress;
        /// <summary>
        /// Cleared at the start of each Run and copied out at its end, so a returned list holds
        /// only that run's rows.
        /// </summary>
        private readonly List<string[]> m_Rows = new List<string[]>();
        /// <summary>
        /// Set by the completion callback, waited on by Run, and reset before each run starts.
        /// </summary>
        private readonly ManualResetEventSlim m_Completed = new ManualResetEventSlim();

        /// <summary>
        /// All four callbacks are set before OpenExcelBook, since opening without them fails with
        /// InvalidCallbackProgress; a failed open stops the test here.
        /// </summary>
        public Runner(string strPath)
        {
            Excel.SetCallbackProgress((enumKind, enumProceedMode, lngItems, lngTreated) => { Items = lngItems; Treated = lngTreated; OnProgress?.Invoke(); });
            Excel.SetCallbackListViewItems((enumKind, enumProceedMode, strItems) => m_Rows.Add(strItems));
            Excel.SetCallbackLogMessage(strLogMessage => Log.Add(strLogMessage));
            // The completion arguments, return code included, are ignored: tests judge the outcome
            // from the rows and the log.
            Excel.SetCallbackProcessCompleted((enumKind, enumProceedMode, strRegularExpressions, enumValidateMatchItem, listSelectedItem, enumReturnCode) => m_Completed.Set());
            Assert.Equal(EnumReturnCode.Success, Excel.OpenExcelBook(strPath));
        }

        public List<string[]> Run(Action<ExcelOperationClass> start)
        {
            // without a window's context the run completes on a worker thread
            SynchronizationContext.SetSynchronizationContext(null);
            // Both resets come before start. A run that completes quickly could set the event
            // before a later Reset, and the wait would then hang until timeout. Rows from the
            // previous run would also leak into this one.
            m_Rows.Clear();
            m_Completed.Reset();
            start(Excel);
            // Waits up to 30 seconds. On timeout the assertion message is the log so far, which
            // shows how far the run got.
            Assert.True(m_Completed.Wait(30000), string.Join("\n", Log));
            // A copy, so the next Run's Clear leaves the returned list as it was.
            return new List<string[]>(m_Rows);
        }

        /// <summary>
        /// Formulas, Named and Validate pass the given row numbers as the selection. With none
        /// given, the list is empty, which is what the pattern and List runs use.
        /// </summary>
        public List<string[]> Formulas(EnumProceedMode enumProceedMode, string strPattern, params int[] selected)
        {
            return Run(excel => excel.HandleFormulas(enumProceedMode, strPattern, selected.ToList(), true));
        }

        public List<string[]> Named(EnumProceedMode enumProceedMode, string strPattern, params int[] selected)
        {
            return Run(excel => excel.HandleNamed(enumProceedMode, strPattern, selected.ToList(), true));
        }

        public List<string[]> Validate(EnumProceedMode enumProceedMode, string strPattern, EnumValidateMatchItem enumMatchItem, params int[] selected)
        {
            return Run(excel => excel.HandleValidate(enumProceedMode, strPattern, enumMatchItem, selected.ToList(), true));
        }

        /// <summary>
        /// Closes the book so the file can be reopened or deleted; deleting it is left to the test
        /// class.
        /// </summary>
        public void Dispose()
        {
            Excel.CloseExcelBook();
        }

        /// <summary>
        /// A row without its No., as one line
        /// </summary>
        public static string Text(string[] row)
        {
            // For example, a row {"1", "a", "b"} becomes "a b"; dropping the number keeps expected
            // texts independent of it.
            return string.Join(" ", row.Skip(1));
        }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so each test writes its own workbook and removes
    /// it in Dispose.
    /// </summary>
    public class ExcelOperationTests : IDisposable
    {
        private readonly string m_Path = TestBook.Create();

        public void Dispose()
        {
            File.Delete(m_Path);
        }

        [Fact]
        public void OpenAndClose_ReturnTheirCodes()
        {
            // The checks come in a fixed order. An empty name fails as InvalidFileName even with
            // no callbacks set, while a real path without callbacks fails on the progress
            // callback.
            Assert.Equal(EnumReturnCode.InvalidFileName, new ExcelOperationClass().OpenExcelBook(""));
            Assert.Equal(EnumReturnCode.InvalidCallbackProgress, new ExcelOperationClass().OpenExcelBook(m_Path));

            using (Runner runner = new Runner(m_Path))
            {
                Assert.True(runner.Excel.IsFileOpen());
                Assert.Equal(m_Path, runner.Excel.GetOpenedFileName());
                Assert.Equal(EnumReturnCode.Success, runner.Excel.CloseExcelBook());
                Assert.False(runner.Excel.IsFileOpen());
                Assert.Equal("", runner.Excel.GetOpenedFileName());

                // The same object opens again after a close; a missing file and a plain text file
                // both give CanNotOpenFile.
                Assert.Equal(EnumReturnCode.CanNotOpenFile, runner.Excel.OpenExcelBook(m_Path + ".missing"));
                File.WriteAllText(m_Path + ".txt", "not a workbook");
                Assert.Equal(EnumReturnCode.CanNotOpenFile, runner.Excel.OpenExcelBook(m_Path + ".txt"));
                File.Delete(m_Path + ".txt");
            }
        }

        [Fact]
        public void ListFormulas_ExpandsSharedFormulasAndExternalBooks()
        {
            using (Runner runner = new Runner(m_Path))
            {
                // An empty pattern lists all six formula cells.
                List<string[]> rows = runner.Formulas(EnumProceedMode.List, "");

                Assert.All(rows, row => Assert.Equal(runner.Excel.GetFormulasColumns(), row.Length));
                // Data's cells come before Calc's, each sheet from its last cell back to its
                // first. C3 has no text of its own and reads as the B2 master shifted one row and
                // one column: $A2 becomes $A3 and A$2 becomes B$2, while the $-fixed parts stay.
                // The external index [1] is replaced by the quoted folder and bracketed book name
                // from the link's target.
                Assert.Equal(new[] {
                    "一覧 Data C3 Shared $A3*LOG10(B$2)",
                    "一覧 Data B2 Normal $A2*LOG10(A$2)",
                    "一覧 Data B1 Normal SUM(A1:A3)",
                    "一覧 Calc C1 Normal SUM('file:///C:/books/[Other.xlsx]Sheet1'!$A$1,'file:///C:/books/[Other.xlsx]Sheet1'!B2)",
                    "一覧 Calc B1 Normal TODAY()",
                    "一覧 Calc A1 Normal Data!A1+1" }, rows.Select(Runner.Text));
                // The pattern is a regular expression tested against the formula in column 5. This
                // one matches two cells, listed in the same Calc order.
                Assert.Equal(new[] { "TODAY()", "Data!A1+1" }, runner.Formulas(EnumProceedMode.List, "Data!A1|TODAY").Select(row => row[5]));
            }
        }

        [Fact]
        public void ListNames_AndUnhideByPattern()
        {
            using (Runner runner = new Runner(m_Path))
            {
                // Names come back in the reverse of their order in workbook.xml. Column 2 holds
                // the visibility label, column 3 the name and column 4 the reference.
                List<string[]> rows = runner.Named(EnumProceedMode.List, "");

                Assert.All(rows, row => Assert.Equal(runner.Excel.GetNamedColumns(), row.Length));
                Assert.Equal(new[] { "一覧 表示 Prices Data!$A$1:$A$3", "一覧 非表示 Hidden1 Calc!$B$1", "一覧 表示 OldRef #REF!" }, rows.Select(Runner.Text));
                // Calc appears in Hidden1's reference, not in its name, so the pattern is tested
                // against the reference.
                Assert.Equal(new[] { "Hidden1" }, runner.Named(EnumProceedMode.List, "Calc").Select(row => row[3]));

                // The unhide run reports the changed row with the List label and the visible
                // label. The next full listing then shows all three names as visible.
                Assert.Equal(new[] { "一覧 表示 Hidden1 Calc!$B$1" }, runner.Named(EnumProceedMode.UnHiddenRegularExpressions, "Calc").Select(Runner.Text));
                Assert.Equal(new[] { "表示", "表示", "表示" }, runner.Named(EnumProceedMode.List, "").Select(row => row[2]));
            }
        }

        [Fact]
        public void ListValidations_MatchTheChosenItem()
        {
            using (Runner runner = new Runner(m_Path))
            {
                // After the cell come type, operator, formula 1 and formula 2; an empty formula 2
                // leaves the trailing space. D1's validation from the worksheet's extension list
                // is reported like the two plain ones.
                List<string[]> rows = runner.Validate(EnumProceedMode.List, "", EnumValidateMatchItem.Formulas1);

                Assert.All(rows, row => Assert.Equal(runner.Excel.GetValidateColumns(), row.Length));
                Assert.Equal(new[] {
                    "一覧 Calc D1 整数 次の値より大きい Data!$A$1 ",
                    "一覧 Data C2 整数 次の値の間 1 10",
                    "一覧 Data C1 リスト なし $A$1:$A$3 " }, rows.Select(Runner.Text));
                // EnumValidateMatchItem picks the column the pattern is tested against: Formulas1
                // here, then Formulas2 and Operator below, each finding a different single cell.
                Assert.Equal(new[] { "C1" }, runner.Validate(EnumProceedMode.List, @"^\$A", EnumValidateMatchItem.Formulas1).Select(row => row[3]));
                Assert.Equal(new[] { "C2" }, runner.Validate(EnumProceedMode.List, "^10$", EnumValidateMatchItem.Formulas2).Select(row => row[3]));
                Assert.Equal(new[] { "D1" }, runner.Validate(EnumProceedMode.List, "より大きい", EnumValidateMatchItem.Operator).Select(row => row[3]));
            }
        }

        [Fact]
        public void RemoveByPattern_EachKind_IsInTheFileAfterSave()
        {
            // In the removal pattern, A\$2 matches the B2 master but not C3's shifted
            // $A3*LOG10(B$2), so C3 stays. SUM\(A matches Data B1 but not Calc C1, whose SUM is
            // followed by a quote.
            using (Runner runner = new Runner(m_Path))
            {
                // removing the master of a shared formula leaves the cell that shares it its own formula
                Assert.Equal(new[] { "削除 Data B2 Normal $A2*LOG10(A$2)", "削除 Data B1 Normal SUM(A1:A3)", "削除 Calc B1 Normal TODAY()" },
                    runner.Formulas(EnumProceedMode.RemoveRegularExpressions, @"TODAY|SUM\(A|A\$2").Select(Runner.Text));
                // With a null selection and false as the last argument, this run returns no rows.
                // Even so, the reopened book below no longer has OldRef.
                Assert.Empty(runner.Run(excel => excel.HandleNamed(EnumProceedMode.RemoveRegularExpressions, "REF", null, false)));
                Assert.Equal(new[] { "削除 Data C2 整数 次の値の間 1 10" },
                    runner.Validate(EnumProceedMode.RemoveRegularExpressions, "10", EnumValidateMatchItem.Formulas2).Select(Runner.Text));
                // Only the save writes the removals to the file; the second Runner reads them back
                // from disk.
                Assert.Equal(EnumReturnCode.Success, runner.Excel.SaveExcelBook());
                Assert.Contains(runner.Log, line => line.EndsWith(MSG_LOG_SAVE_SUCCESS));
            }

            // The first Runner's Dispose closed the book, so this one opens the saved file afresh;
            // C3 now reads as Normal with its own formula.
            using (Runner runner = new Runner(m_Path))
            {
                Assert.Equal(new[] {
                    "一覧 Data C3 Normal $A3*LOG10(B$2)",
                    "一覧 Calc C1 Normal SUM('file:///C:/books/[Other.xlsx]Sheet1'!$A$1,'file:///C:/books/[Other.xlsx]Sheet1'!B2)",
                    "一覧 Calc A1 Normal Data!A1+1" }, runner.Formulas(EnumProceedMode.List, "").Select(Runner.Text));
                Assert.Equal(new[] { "Prices", "Hidden1" }, runner.Named(EnumProceedMode.List, "").Select(row => row[3]));
                Assert.Equal(new[] { "D1", "C1" }, runner.Validate(EnumProceedMode.List, "", EnumValidateMatchItem.Formulas1).Select(row => row[3]));
            }
        }

        [Fact]
        public void RemoveFormulas_KeepsTheCalculationChainInStep()
        {
            // The same removals run on a book with a calculation chain and on one without.
            foreach (bool isCalcChain in new[] { true, false })
            {
                string strPath = TestBook.Create(isCalcChain);
                using (Runner runner = new Runner(strPath))
                {
                    Assert.Equal(new[] { "削除 Data B1 Normal SUM(A1:A3)", "削除 Calc B1 Normal TODAY()" },
                        runner.Formulas(EnumProceedMode.RemoveRegularExpressions, @"TODAY|SUM\(A").Select(Runner.Text));
                    // An empty pattern removes the four formulas still left, so none of the six
                    // remains.
                    Assert.Equal(new[] { "削除", "削除", "削除", "削除" }, runner.Formulas(EnumProceedMode.RemoveRegularExpressions, "").Select(row => row[1]));
                    Assert.Equal(EnumReturnCode.Success, runner.Excel.SaveExcelBook());
                }
                using (ZipArchive zipArchive = ZipFile.OpenRead(strPath))
                {
                    // With no formula left, the saved package has no calcChain part, whether or
                    // not it began with one.
                    Assert.Null(zipArchive.GetEntry("xl/calcChain.xml"));
                }
                File.Delete(strPath);
            }
        }

        [Fact]
        public void SelectedRuns_ActOnTheRowsThatAFilteredListShows()
        {
            using (Runner runner = new Runner(m_Path))
            {
                // A row's number from a filtered listing serves as the selection for the next run,
                // which acts on that row only.
                int iNo = int.Parse(runner.Formulas(EnumProceedMode.List, "Data!A1|TODAY").Single(row => row[5] == "TODAY()")[0]);
                Assert.Equal(new[] { "削除 Calc B1 Normal TODAY()" }, runner.Formulas(EnumProceedMode.RemoveSelectedItems, "", iNo).Select(Runner.Text));
                Assert.DoesNotContain("TODAY()", runner.Formulas(EnumProceedMode.List, "").Select(row => row[5]));

                iNo = int.Parse(runner.Named(EnumProceedMode.List, "Calc").Single()[0]);
                // Unhiding by selection reports the row with the List label; the same number then
                // serves the removal run.
                Assert.Equal(new[] { "一覧 表示 Hidden1 Calc!$B$1" }, runner.Named(EnumProceedMode.UnHiddenSelectedItems, "", iNo).Select(Runner.Text));
                Assert.Equal(new[] { "削除 表示 Hidden1 Calc!$B$1" }, runner.Named(EnumProceedMode.RemoveSelectedItems, "", iNo).Select(Runner.Text));

                // Each removal takes its number from a fresh filtered listing. After two removals
                // only C1 is left.
                iNo = int.Parse(runner.Validate(EnumProceedMode.List, "^10$", EnumValidateMatchItem.Formulas2).Single()[0]);
                Assert.Equal(new[] { "C2" }, runner.Validate(EnumProceedMode.RemoveSelectedItems, "", EnumValidateMatchItem.Formulas2, iNo).Select(row => row[3]));
                iNo = int.Parse(runner.Validate(EnumProceedMode.List, "より大きい", EnumValidateMatchItem.Operator).Single()[0]);
                Assert.Equal(new[] { "D1" }, runner.Validate(EnumProceedMode.RemoveSelectedItems, "", EnumValidateMatchItem.Operator, iNo).Select(row => row[3]));
                Assert.Equal(new[] { "C1" }, runner.Validate(EnumProceedMode.List, "", EnumValidateMatchItem.Formulas1).Select(row => row[3]));
            }
        }

        [Fact]
        public void Run_ReportsProgressAndLog_AndInterruptStopsIt()
        {
            using (Runner runner = new Runner(m_Path))
            {
                // Listing with TODAY examines all six formulas and treats one; the log holds
                // exactly a start line and an end line.
                runner.Formulas(EnumProceedMode.List, "TODAY");
                Assert.Equal(6, runner.Items);
                Assert.Equal(1, runner.Treated);
                Assert.Equal(new[] { "[Success] Formulas 処理を開始しました。", "[Success] Formulas 処理を終了しました。" }, runner.Log);

                // a user's click comes once the run has started
                runner.OnProgress = () => { Thread.Sleep(100); runner.Excel.Interrupt(); };
                // Calling Interrupt from within the run stops it after its first row.
                Assert.Single(runner.Formulas(EnumProceedMode.List, ""));
                runner.OnProgress = null;

                // a run that fails, or that has no selection to remove, still completes and leaves the next run free to start
                runner.Formulas(EnumProceedMode.List, "(");
                // An unparsable pattern still completes the run and leaves an [Error] line last.
                Assert.StartsWith("[Error]", runner.Log.Last());
                // A selected-items run with no selection completes with the invalid-selection
                // error.
                runner.Run(excel => excel.HandleFormulas(EnumProceedMode.RemoveSelectedItems, "", null, true));
                Assert.Equal("[Error] " + MSG_LOG_INVALID_SELECTED_ITEM, runner.Log.Last());
                // The book is still open and whole: a full listing again finds six formulas.
                Assert.Equal(6, runner.Formulas(EnumProceedMode.List, "").Count);
            }
        }
    }
}
