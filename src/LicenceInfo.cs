namespace ExcelMaintTool
{
    /// <summary>
    /// ライセンス情報
    /// </summary>
    class LicenceInfo
    {
        /// <summary>
        /// 製品情報
        /// </summary>
        public string strProductInfo = string.Empty;
        /// <summary>
        /// 製品バージョン
        /// </summary>
        public string strProductVersion = string.Empty;
        /// <summary>
        /// インストール日
        /// </summary>
        public string strInstallDate = string.Empty;
        /// <summary>
        /// インストールステータス
        /// </summary>
        public string strInstallStatus = string.Empty;
        /// <summary>
        /// デバイスシリアル番号
        /// </summary>
        public string strDeviceSerialNumber = string.Empty;
        /// <summary>
        /// ライセンスステータス
        /// </summary>
        public string strLicenseStatus = string.Empty;
        /// <summary>
        /// ユーザー情報
        /// </summary>
        public string strUserInfo = string.Empty;
    }
}
