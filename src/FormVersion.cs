/*
 * Shows the product name, version and license status in a dialog. On Load it reads the license
 * record through LicMgmtTools and fills in the version label. It switches the status label from
 * the red "Not Licensed" text to black "Licensed" only when the read succeeds and the status is
 * "80".
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ExcelMaintTool
{
    /// <summary>
    /// FormVersionクラス
    /// </summary>
    public class FormVersion : Form
    {
        private IContainer components;
        private Button btnVersionOK;
        private Label label3;
        private Label lblVersion;
        private Label lblProduct;
        private Label lblLicenseStatus;

        public FormVersion()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OKボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnVersionOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loadイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormVersion_Load(object sender, EventArgs e)
        {
            // ライセンスを取得する
            LicenceInfo license = new LicenceInfo();
            // The version label is filled from strProductVersion even when the read fails, so it
            // then shows whatever that field holds, which is empty by default unless
            // GetLicenseData wrote to it.
            LicMgmtTools.EnumGetLicenseDataReturnCode enumRet = LicMgmtTools.GetLicenseData(license);

            // バージョンを表示する
            lblVersion.Text = "Version " + license.strProductVersion;

            // ライセンス登録済の場合
            if (enumRet == LicMgmtTools.EnumGetLicenseDataReturnCode.Success &&
                    license.strLicenseStatus == "80")
            {

                // ライセンス状態を表示する
                lblLicenseStatus.Text = "- Licensed -";
                lblLicenseStatus.ForeColor = Color.Black;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormVersion));
            this.btnVersionOK = new Button();
            this.label3 = new Label();
            this.lblVersion = new Label();
            this.lblProduct = new Label();
            this.lblLicenseStatus = new Label();
            this.SuspendLayout();
            // 
            // btnVersionOK
            // 
            this.btnVersionOK.Font = new Font("Meiryo UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.btnVersionOK.Location = new Point(166, 119);
            this.btnVersionOK.Name = "btnVersionOK";
            this.btnVersionOK.Size = new Size(93, 29);
            this.btnVersionOK.TabIndex = 0;
            this.btnVersionOK.Text = "OK";
            this.btnVersionOK.UseVisualStyleBackColor = true;
            this.btnVersionOK.Click += new EventHandler(this.btnVersionOK_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Meiryo UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.label3.Location = new Point(33, 65);
            this.label3.Name = "label3";
            this.label3.Size = new Size(358, 18);
            this.label3.TabIndex = 6;
            this.label3.Text = "Copyright (C) 2022 Example Software All Rights Reserved.";
            // 
            // lblVersion
            // 
            this.lblVersion.Font = new Font("Meiryo UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.lblVersion.Location = new Point(164, 40);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(96, 18);
            this.lblVersion.TabIndex = 5;
            this.lblVersion.Text = "Version 2.20";
            this.lblVersion.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new Font("Meiryo UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.lblProduct.Location = new Point(126, 15);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new Size(169, 18);
            this.lblProduct.TabIndex = 4;
            this.lblProduct.Text = "Excel Maintenance Tool";
            // 
            // lblLicenseStatus
            // 
            this.lblLicenseStatus.Font = new Font("Meiryo UI", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.lblLicenseStatus.ForeColor = Color.Red;
            this.lblLicenseStatus.Location = new Point(151, 90);
            this.lblLicenseStatus.Name = "lblLicenseStatus";
            this.lblLicenseStatus.Size = new Size(118, 18);
            this.lblLicenseStatus.TabIndex = 8;
            this.lblLicenseStatus.Text = "- Not Licensed -";
            this.lblLicenseStatus.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // FormVersion
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(421, 161);
            this.Controls.Add(this.lblLicenseStatus);
            this.Controls.Add(this.btnVersionOK);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblProduct);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormVersion";
            this.Text = "バージョン情報";
            this.Load += new EventHandler(this.FormVersion_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
