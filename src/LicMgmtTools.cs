/*
 * Keeps the license record and the helpers that FormLicense and FormVersion call. The record lives
 * in the current user's registry under the key that FormLicense's reset removes, one string value
 * for each LicenceInfo field. A license code is decrypted with AES, its key and IV derived from the
 * two strings that the caller passes. The device serial number is read through WMI and is empty
 * where it cannot be read.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace ExcelMaintTool
{
    /// <summary>
    /// ライセンス管理ツールクラス
    /// </summary>
    static class LicMgmtTools
    {
        /// <summary>
        /// ライセンス取得 戻り値定数
        /// </summary>
        public enum EnumGetLicenseDataReturnCode
        {
            Success,                                    // 0:成功
            CanNotReadRegistry                          // 1:レジストリを読めない
        }

        /// <summary>
        /// ライセンス設定 戻り値定数
        /// </summary>
        public enum EnumSetLicenseDataReturnCode
        {
            Success,                                    // 0:成功
            CanNotWriteRegistry                         // 1:レジストリに書けない
        }

        /// <summary>
        /// Each constant below names one value under this key. SetLicenseData writes all seven, but
        /// GetLicenseData reads six: it skips ProductVersion and takes the version from the running
        /// assembly instead.
        /// </summary>
        public const string REGISTRY_KEY_LICENSE                = @"Software\Ingenious\ExcelMaintTool\2.22";
        public const string REGISTRY_VALUE_PRODUCT_INFO         = "ProductInfo";
        public const string REGISTRY_VALUE_PRODUCT_VERSION      = "ProductVersion";
        public const string REGISTRY_VALUE_INSTALL_DATE         = "InstallDate";
        public const string REGISTRY_VALUE_INSTALL_STATUS       = "InstallStatus";
        public const string REGISTRY_VALUE_DEVICE_SERIAL_NUMBER = "DeviceSerialNumber";
        public const string REGISTRY_VALUE_LICENSE_STATUS       = "LicenseStatus";
        public const string REGISTRY_VALUE_USER_INFO            = "UserInfo";

        /// <summary>
        /// ライセンス情報をレジストリから取得する
        /// （キーが未作成の場合は未登録のライセンス情報）
        /// </summary>
        public static EnumGetLicenseDataReturnCode GetLicenseData(LicenceInfo license)
        {
            // 製品バージョンはプログラム自身のバージョン
            license.strProductVersion = typeof(LicMgmtTools).Assembly.GetName().Version.ToString(2);

            // A value stored as another registry kind makes its string cast throw, which the catch
            // below turns into CanNotReadRegistry; fields assigned before that keep their new
            // text.
            try
            {
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY_LICENSE))
                {
                    // No key means nothing has been registered yet: the caller's object keeps
                    // every field it had except the version set above, and the result is still
                    // Success.
                    if (registryKey == null)
                    {
                        return EnumGetLicenseDataReturnCode.Success;
                    }

                    // A missing value reads as an empty string rather than null.
                    license.strProductInfo        = (string)registryKey.GetValue(REGISTRY_VALUE_PRODUCT_INFO, string.Empty);
                    license.strInstallDate        = (string)registryKey.GetValue(REGISTRY_VALUE_INSTALL_DATE, string.Empty);
                    license.strInstallStatus      = (string)registryKey.GetValue(REGISTRY_VALUE_INSTALL_STATUS, string.Empty);
                    license.strDeviceSerialNumber = (string)registryKey.GetValue(REGISTRY_VALUE_DEVICE_SERIAL_NUMBER, string.Empty);
                    license.strLicenseStatus      = (string)registryKey.GetValue(REGISTRY_VALUE_LICENSE_STATUS, string.Empty);
                    license.strUserInfo           = (string)registryKey.GetValue(REGISTRY_VALUE_USER_INFO, string.Empty);
                }
            }
            catch (Exception)
            {
                return EnumGetLicenseDataReturnCode.CanNotReadRegistry;
            }

            return EnumGetLicenseDataReturnCode.Success;
        }

        /// <summary>
        /// ライセンス情報をレジストリに書き込む
        /// </summary>
        public static EnumSetLicenseDataReturnCode SetLicenseData(LicenceInfo license)
        {
            try
            {
                // CreateSubKey opens the key for writing, creating it and any missing parent keys
                // first.
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY_LICENSE))
                {
                    // SetValue throws on a null value, so every LicenceInfo field must be
                    // non-null. Values written before the failing one stay in the registry, and
                    // the call returns CanNotWriteRegistry.
                    registryKey.SetValue(REGISTRY_VALUE_PRODUCT_INFO, license.strProductInfo);
                    registryKey.SetValue(REGISTRY_VALUE_PRODUCT_VERSION, license.strProductVersion);
                    registryKey.SetValue(REGISTRY_VALUE_INSTALL_DATE, license.strInstallDate);
                    registryKey.SetValue(REGISTRY_VALUE_INSTALL_STATUS, license.strInstallStatus);
                    registryKey.SetValue(REGISTRY_VALUE_DEVICE_SERIAL_NUMBER, license.strDeviceSerialNumber);
                    registryKey.SetValue(REGISTRY_VALUE_LICENSE_STATUS, license.strLicenseStatus);
                    registryKey.SetValue(REGISTRY_VALUE_USER_INFO, license.strUserInfo);
                }
            }
            catch (Exception)
            {
                return EnumSetLicenseDataReturnCode.CanNotWriteRegistry;
            }

            return EnumSetLicenseDataReturnCode.Success;
        }

        /// <summary>
        /// レジストリキーを値ごと削除する
        /// </summary>
        /// <returns>0: 削除済, 0以外: 削除できない</returns>
        public static int RemoveRegistryKey(string strSubKey)
        {
            try
            {
                // Because of the false argument, a missing key is not an error. The result is 0
                // both when the key was deleted and when there was none; 1 means the delete threw.
                Registry.CurrentUser.DeleteSubKeyTree(strSubKey, false);
            }
            catch (Exception)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 暗号化されたバイナリデータを復号する
        /// （パスフレーズとソルトからAESの鍵と初期化ベクトルを導出する）
        /// </summary>
        public static string DecryptStringFromBytes(byte[] bytEncryptedBytes, string strPassPhrase, string strSalt)
        {
            // This constructor derives bytes with the library's default iteration count and hash,
            // and it throws if the UTF-8 salt is shorter than eight bytes. The same passphrase and
            // salt always give the same key and IV, which lets the encrypting side and this method
            // agree.
            using (Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(strPassPhrase, Encoding.UTF8.GetBytes(strSalt)))
            using (Aes aes = Aes.Create())
            {
                // Key and IV are consecutive slices of one derived stream: the first 32 bytes make
                // a 256-bit key and the next 16 the IV. Reading them in the other order would give
                // different values for both.
                aes.Key = deriveBytes.GetBytes(32);
                aes.IV  = deriveBytes.GetBytes(16);

                // The decryptor keeps Aes.Create's defaults, CBC with PKCS7 padding. Input that is
                // not a whole number of 16-byte blocks, or whose padding fails under the derived
                // key, throws a CryptographicException, which reaches the caller because nothing
                // here catches it.
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // The plaintext bytes are read as UTF-8; invalid sequences become replacement
                    // characters rather than errors.
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytEncryptedBytes, 0, bytEncryptedBytes.Length));
                }
            }
        }

        /// <summary>
        /// デバイスのシリアルナンバーを取得する
        /// （取得できない場合は空文字）
        /// </summary>
        public static string GetSerialNumberFromDevice()
        {
            // Stays empty when the query returns no instance.
            string strSerialNumber = string.Empty;

            try
            {
                // If several instances came back, the loop would keep the last one's number; a
                // null property counts as empty.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
                {
                    foreach (ManagementBaseObject managementObject in searcher.Get())
                    {
                        strSerialNumber = managementObject["SerialNumber"]?.ToString() ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                // Any WMI failure gives the same empty result as a missing number, so callers
                // cannot tell the two apart.
                return string.Empty;
            }

            return strSerialNumber;
        }
    }
}
