/*
 * Drives the windows through their controls as a user would, pumping the message loop on the test
 * thread. FormMain opens a book, lists and removes a formula through its buttons, saves through
 * its menu and writes its log to a file; a Runner then checks the saved book on disk. FormVersion
 * and FormLicense are checked against the license record. Each test takes a LicenseRecord snapshot
 * first and restores it on Dispose, so deleting or writing the record leaves nothing behind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ExcelMaintTool.Tests
{
    /// <summary>
    /// The windows, shown on the display (Xvfb where there is no other).
    /// </summary>
    public class FormTests : IDisposable
    {
        private readonly LicenseRecord m_LicenseRecord = new LicenseRecord();

        public void Dispose()
        {
            m_LicenseRecord.Dispose();
        }

        /// <summary>
        /// Searches all nested controls by Name; Single fails the test if the name is missing or
        /// used twice.
        /// </summary>
        private static T Find<T>(Form form, string strName) where T : Control
        {
            return (T)form.Controls.Find(strName, true).Single();
        }

        /// <summary>
        /// Handles pending window messages on this thread until the condition holds, failing after
        /// 30 seconds. Without this pumping, nothing posted to the window would run.
        /// </summary>
        private static void PumpUntil(Func<bool> isDone)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (isDone() == false)
            {
                Assert.True(stopwatch.ElapsedMilliseconds < 30000);
                Application.DoEvents();
            }
        }

        [Fact]
        public void MainWindow_RunsAJobOnTheOpenedBook_AndSavesIt()
        {
            string strPath = TestBook.Create();
            using (FormMain form = new FormMain())
            {
                form.Show();
                form.OpenBook(strPath);
                Assert.EndsWith(strPath, Find<Label>(form, "lblFileName").Text);

                Panel pnlOperation = Find<Panel>(form, "pnlOperation");
                ListView lvwFormulas = Find<ListView>(form, "lvwFormulas");
                Find<TextBox>(form, "txtPattern").Text = "TODAY";
                Find<Button>(form, "btnList").PerformClick();
                // The panel is already disabled when the click returns, before any pumping, and
                // the loop below waits for it to be enabled again.
                Assert.False(pnlOperation.Enabled);
                PumpUntil(() => pnlOperation.Enabled);
                Assert.Equal(new[] { "一覧 Calc B1 Normal TODAY()" }, lvwFormulas.Items.Cast<ListViewItem>().Select(item => string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(subItem => subItem.Text))));
                // The progress label shows treated over examined, 1 of 6, the same counts a Runner
                // sees for this listing.
                Assert.Equal("進行状況： 1 / 6", Find<Label>(form, "lblProgress").Text);

                // Selecting the listed row makes it the selection for the remove button. The row
                // stays in the list with the removal label.
                lvwFormulas.Items[0].Selected = true;
                Find<Button>(form, "btnRemoveSelectedItems").PerformClick();
                PumpUntil(() => pnlOperation.Enabled);
                Assert.Equal("削除", lvwFormulas.Items.Cast<ListViewItem>().Single().SubItems[1].Text);
                ((ToolStripMenuItem)form.MainMenuStrip.Items["mnuFile"]).DropDownItems["mnuFileSave"].PerformClick();
                // One pass of the message loop after the menu click, before the log is read.
                Application.DoEvents();

                // SaveLog writes exactly the text of the log box.
                form.SaveLog(strPath + ".log");
                Assert.Equal(Find<TextBox>(form, "txtLog").Text, File.ReadAllText(strPath + ".log"));
                Assert.Contains("[Success] " + strPath + " 保存しました。", File.ReadAllText(strPath + ".log"));
                form.Close();
            }

            // Reopened after the form closed: five formulas remain on disk and TODAY is gone.
            using (Runner runner = new Runner(strPath))
            {
                Assert.Equal(5, runner.Formulas(ExcelOperationClass.EnumProceedMode.List, "").Count);
                Assert.Empty(runner.Formulas(ExcelOperationClass.EnumProceedMode.List, "TODAY"));
            }
            File.Delete(strPath);
            File.Delete(strPath + ".log");
        }

        [Fact]
        public void VersionDialog_ShowsTheVersion_AndNotLicensedWithoutARecord()
        {
            // Removing the record first makes the dialog start from no record, whatever this
            // machine held; the snapshot is restored afterwards.
            LicMgmtTools.RemoveRegistryKey(LicMgmtTools.REGISTRY_KEY_LICENSE);
            using (FormVersion form = new FormVersion())
            {
                form.Show();
                Assert.Equal("Version 2.22", Find<Label>(form, "lblVersion").Text);
                Assert.Equal("- Not Licensed -", Find<Label>(form, "lblLicenseStatus").Text);
                form.Close();
            }
        }

        /// <summary>
        /// Clicks the register button with a code and closes the message boxes it shows
        /// </summary>
        /// <returns>the message boxes' captions</returns>
        private static List<string> Register(FormLicense form, string strCode)
        {
            // btnOK shows its message boxes modally, and their loops keep pumping messages. This
            // WinForms timer therefore ticks inside them, closes every other visible form and
            // records its caption.
            List<string> captions = new List<string>();
            Find<TextBox>(form, "txtCode").Text = strCode;
            // Reset so that each call's DialogResult reflects only this click.
            form.DialogResult = DialogResult.None;
            using (Timer timer = new Timer() { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form messageBox in Application.OpenForms.Cast<Form>().Where(openForm => openForm != form && openForm.Visible).ToList())
                    {
                        captions.Add(messageBox.Text);
                        messageBox.Close();
                    }
                };
                timer.Start();
                Find<Button>(form, "btnOK").PerformClick();
            }
            return captions;
        }

        [Fact]
        public void LicenseDialog_RefusesCodesThatAreNoLicense()
        {
            using (FormLicense form = new FormLicense())
            {
                form.Show();
                // An empty code gets one box captioned 警告 and leaves the dialog open with
                // DialogResult None. The two codes below each get one error box and set Cancel.
                Assert.Equal(new[] { "警告" }, Register(form, ""));
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.Equal(new[] { "エラー" }, Register(form, "abc"));
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
                Assert.Equal(new[] { "エラー" }, Register(form, Convert.ToBase64String(new byte[16])));
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
                form.Close();
            }
        }
    }
}
