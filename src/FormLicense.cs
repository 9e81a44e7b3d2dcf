/*
 * Validates a license or reset code typed into a modal dialog and applies it. The OK handler turns
 * the text from Base64 into bytes, decrypts them through LicMgmtTools and splits the plain text
 * into three comma-separated fields, where the first field selects the branch. A Reset code is
 * checked for its age and the device serial, then the stored license key is removed. A License
 * code is checked for its product and user fields, then an updated LicenceInfo record is written.
 * Each outcome shows a message with a numeric code and sets its own DialogResult, so the caller
 * can tell a cancelled, rejected, reset or registered result apart.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ExcelMaintTool
{
    /// <summary>
    /// FormLicenseクラス
    /// </summary>
    public class FormLicense : Form
    {
        private IContainer components;
        private Label label1;
        private Label label2;
        private TextBox txtCode;
        private Button btnOK;
        private Button btnCancel;

        public FormLicense()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OKボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string strEncryptedCode = txtCode.Text;

            // ライセンコードが未入力の場合は、処理を抜ける
            if (string.IsNullOrEmpty(strEncryptedCode) == true)
            {
                // メッセージボックスを表示する
                MessageBox.Show("ライセンスコードを入力してください。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returning without setting DialogResult keeps the modal dialog open, so the user
                // can type a code again.
                return;
            }

            // 文字列をBase64エンコードされたバイナリデータに変換
            byte[] bytEncrytedBytes;
            try
            {
                // FromBase64String throws FormatException for text that is not valid Base64, for
                // example when the length after ignoring white space is not a multiple of four;
                // that case is reported as code 921.
                bytEncrytedBytes = Convert.FromBase64String(strEncryptedCode);
            }
            catch (FormatException)
            {
                // メッセージボックスを表示する
                MessageBox.Show("ライセンスコードが正しくありません。" + "\r\n" +
                    "(Code: 921)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Setting DialogResult on a form shown with ShowDialog closes it; Cancel is used
                // only for input that cannot be decoded or decrypted.
                DialogResult = DialogResult.Cancel;
                return;
            }

            // 暗号化されたバイナリデータを復号
            string tmpDecryptedStr = string.Empty;
            try
            {
                // Any exception thrown while decrypting is caught here and reported as code 920,
                // separate from the 921 format error.
                tmpDecryptedStr = LicMgmtTools.DecryptStringFromBytes(bytEncrytedBytes, "<SECRET_PASSPHRASE>", "<SECRET_KEY>");
            }
            catch (Exception)
            {
                // メッセージボックスを表示する
                MessageBox.Show("予期せぬエラーが発生しました。" + "\r\n" +
                    "(Code: 920)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
                return;
            }

            // 復号した文字列が空の場合
            if (string.IsNullOrEmpty(tmpDecryptedStr) == true)
            {
                // メッセージボックスを表示する
                MessageBox.Show("ライセンスコードが正しくありません。" + "\r\n" +
                    "(Code: 921)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
                return;
            }

            // 復号した文字列をライセンスキーの情報に分割
            string[] strLicenceKeyInfo = tmpDecryptedStr.Split(',');

            // ライセンスキーが3列ではない場合
            if (strLicenceKeyInfo.Length != 3)
            {
                // Both branches below index fields 0 to 2, so this length check is what keeps
                // those lookups in range.
                return;
            }

            // リセットキーの場合
            if (strLicenceKeyInfo[0] == "Reset")
            {
                // 発行時刻からの有効期限を比較する
                if (DateTime.TryParse(strLicenceKeyInfo[1], out DateTime tmpDateTime) != true)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("予期せぬエラーが発生しました。" + "\r\n" +
                        "(Code: 943)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // No marks a code that decrypted but then failed a check, as opposed to Cancel
                    // for input that could not be decoded.
                    DialogResult = DialogResult.No;
                    return;
                }
                // TimeSpan.Days keeps only the whole-day part, so a code issued 7 days 23 hours
                // ago still passes, while one issued 8 days ago is rejected with 941.
                if ((DateTime.Now - tmpDateTime).Days > 7)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("有効期限を超過しています。" + "\r\n" +
                        "(Code: 941)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.No;
                    return;
                }

                // デバイスのシリアルナンバーを取得する
                string strDevSerialNumber = LicMgmtTools.GetSerialNumberFromDevice();
                // An empty serial is reported as error 944 before any comparison, so an empty
                // third field in the code can never match.
                if (string.IsNullOrEmpty(strDevSerialNumber) == true)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("予期せぬエラーが発生しました。" + "\r\n" +
                        "(Code: 944)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.No;
                    return;
                }

                // シリアルナンバーがリセットキーのものと一致しない場合
                if (strLicenceKeyInfo[2] != strDevSerialNumber)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("このデバイスでは使用できません。" + "\r\n" +
                        "(Code: 942)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // ライセンス情報をレジストリから削除する
                if (LicMgmtTools.RemoveRegistryKey(@"Software\Ingenious\ExcelMaintTool\2.22") != 0)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("予期せぬエラーが発生しました。" + "\r\n" +
                        "(Code: 943)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Any nonzero result from RemoveRegistryKey counts as failure and is shown as
                    // 943, the same code used for an issue time that cannot be parsed.
                    DialogResult = DialogResult.No;
                    return;
                }

                // メッセージボックスを表示する
                MessageBox.Show("初期化が完了しました。" + "\r\n" +
                    "(Code: 940)", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Yes is returned only after the stored license key has been removed, which tells
                // the caller that the license was reset.
                DialogResult = DialogResult.Yes;
                return;
            }

            // ライセンスキーの場合
            if (strLicenceKeyInfo[0] == "License")
            {
                // 製品情報が一致しない場合
                if (strLicenceKeyInfo[1] != "ExcelMaintTool")
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("ライセンスコードが正しくありません。" + "\r\n" +
                        "(Code: 922)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The product field must match exactly, case included, because string
                    // inequality compares ordinally.
                    DialogResult = DialogResult.No;
                    return;
                }

                // ユーザ情報がライセンスキーの規定文字数ではない場合
                if (strLicenceKeyInfo[2].Length != 5)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("ライセンスコードが正しくありません。" + "\r\n" +
                        "(Code: 923)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Only the length of the user field is checked, not its characters; for
                    // example "AB12C" passes and "AB12" fails with 923.
                    DialogResult = DialogResult.No;
                    return;
                }

                // The current record is read first, so the fields not overwritten below, such as
                // the product version, still hold what GetLicenseData read when the object is
                // passed to SetLicenseData.
                LicenceInfo license = new LicenceInfo();

                if (LicMgmtTools.GetLicenseData(license) != LicMgmtTools.EnumGetLicenseDataReturnCode.Success)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("予期せぬエラーが発生しました。" + "\r\n" +
                        "(Code: 924)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.No;
                    return;
                }

                // "80" is the status value that FormVersion treats as licensed.
                license.strLicenseStatus = "80";
                license.strProductInfo = strLicenceKeyInfo[1];
                license.strUserInfo = strLicenceKeyInfo[2];

                // A failure code from SetLicenseData (925) and an exception from it (904) are
                // reported separately.
                try
                {
                    if (LicMgmtTools.SetLicenseData(license) != LicMgmtTools.EnumSetLicenseDataReturnCode.Success)
                    {
                        // メッセージボックスを表示する
                        MessageBox.Show("予期せぬエラーが発生しました。" + "\r\n" +
                            "(Code: 925)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DialogResult = DialogResult.No;
                        return;
                    }
                }
                catch (Exception)
                {
                    // メッセージボックスを表示する
                    MessageBox.Show("予期せぬエラーが発生しました。" + "\r\n" +
                        "(Code: 904)", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.No;
                    return;
                }

                // メッセージボックスを表示する
                MessageBox.Show("ライセンス登録が完了しました。" + "\r\n" +
                    "(Code: 000)", "情報", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // OK is returned only from this path, after the record has been written
                // successfully.
                DialogResult = DialogResult.OK;
                return;
            }
        }

        /// <summary>
        /// 閉じるボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel is the same value used for codes that cannot be decoded, so a caller sees
            // closing the dialog and an undecodable code alike.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only btnOK and btnCancel get Click handlers; the text box has none, so nothing is
        /// checked until the register button is clicked.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormLicense));
            this.label1 = new Label();
            this.label2 = new Label();
            this.txtCode = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Meiryo UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(199, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "ライセンスコードを入力してください。";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 50);
            this.label2.Name = "label2";
            this.label2.Size = new Size(45, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "コード：";
            // 
            // txtCode
            // 
            this.txtCode.Location = new Point(63, 47);
            this.txtCode.Name = "txtCode";
            this.txtCode.ScrollBars = ScrollBars.Horizontal;
            this.txtCode.Size = new Size(355, 23);
            this.txtCode.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(343, 87);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 30);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "登録";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(251, 87);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 30);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "閉じる";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // FormLicense
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(438, 130);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "FormLicense";
            this.Text = "ライセンス登録";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
