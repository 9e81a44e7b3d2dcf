/*
 * Tests LicMgmtTools against the real registry and a freshly built ciphertext. LicenseRecord
 * copies the record's values when a test instance is created. On Dispose it deletes the key and
 * writes those values back, or leaves the key absent if there was none. The record test writes
 * every field, reads them back, removes the key and checks an unregistered read. The decryption
 * test encrypts with the same derivation, then checks a round trip and two failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace ExcelMaintTool.Tests
{
    /// <summary>
    /// Keeps the license record as a test found it and puts it back afterwards.
    /// </summary>
    sealed class LicenseRecord : IDisposable
    {
        /// <summary>
        /// Null when the key did not exist, which Dispose takes as leaving no key.
        /// </summary>
        private readonly Dictionary<string, object> m_Values;

        public LicenseRecord()
        {
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(LicMgmtTools.REGISTRY_KEY_LICENSE))
            {
                // Only the key's own values are kept, not its subkeys, each as the object GetValue
                // returns.
                m_Values = registryKey?.GetValueNames().ToDictionary(strName => strName, strName => registryKey.GetValue(strName));
            }
        }

        public void Dispose()
        {
            // Deletes first, so values a test added that were not there before are removed too.
            Registry.CurrentUser.DeleteSubKeyTree(LicMgmtTools.REGISTRY_KEY_LICENSE, false);
            if (m_Values != null)
            {
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(LicMgmtTools.REGISTRY_KEY_LICENSE))
                {
                    foreach (KeyValuePair<string, object> value in m_Values)
                    {
                        registryKey.SetValue(value.Key, value.Value);
                    }
                }
            }
        }
    }

    public class LicMgmtToolsTests : IDisposable
    {
        private readonly LicenseRecord m_LicenseRecord = new LicenseRecord();

        public void Dispose()
        {
            m_LicenseRecord.Dispose();
        }

        [Fact]
        public void Record_ReadsBackWhatWasWritten_AndIsUnregisteredOnceRemoved()
        {
            LicenceInfo license = new LicenceInfo() { strProductInfo = "ExcelMaintTool", strProductVersion = "2.22", strInstallDate = "2026/12/18",
                strInstallStatus = "10", strDeviceSerialNumber = "TEST-SERIAL", strLicenseStatus = "10", strUserInfo = "TEST1" };
            // Every field is non-null, as SetValue requires.
            Assert.Equal(LicMgmtTools.EnumSetLicenseDataReturnCode.Success, LicMgmtTools.SetLicenseData(license));

            LicenceInfo read = new LicenceInfo();
            Assert.Equal(LicMgmtTools.EnumGetLicenseDataReturnCode.Success, LicMgmtTools.GetLicenseData(read));
            // The version read back comes from the assembly, not from the value written, so this
            // passes only while the assembly's two-part version is 2.22.
            Assert.Equal(new[] { "ExcelMaintTool", "2.22", "2026/12/18", "10", "TEST-SERIAL", "10", "TEST1" },
                new[] { read.strProductInfo, read.strProductVersion, read.strInstallDate, read.strInstallStatus, read.strDeviceSerialNumber, read.strLicenseStatus, read.strUserInfo });

            Assert.Equal(0, LicMgmtTools.RemoveRegistryKey(LicMgmtTools.REGISTRY_KEY_LICENSE));
            // A fresh object read with no key present gives Success and the assembly version, with
            // the other fields as LicenceInfo constructs them.
            LicenceInfo unregistered = new LicenceInfo();
            Assert.Equal(LicMgmtTools.EnumGetLicenseDataReturnCode.Success, LicMgmtTools.GetLicenseData(unregistered));
            Assert.Equal(new[] { "2.22", "", "" }, new[] { unregistered.strProductVersion, unregistered.strLicenseStatus, unregistered.strUserInfo });
        }

        [Fact]
        public void Decrypt_ReturnsTheText_AndThrowsForBytesThatAreNoCode()
        {
            byte[] bytEncrypted;
            // Builds the ciphertext with the same derivation and slicing as
            // DecryptStringFromBytes, so the round trip tests only that method.
            using (Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes("test passphrase", Encoding.UTF8.GetBytes("test salt")))
            using (Aes aes = Aes.Create())
            {
                aes.Key = deriveBytes.GetBytes(32);
                aes.IV = deriveBytes.GetBytes(16);
                // Non-ASCII text checks that both sides use UTF-8.
                byte[] bytPlain = Encoding.UTF8.GetBytes("テスト,test,12345");
                bytEncrypted = aes.CreateEncryptor().TransformFinalBlock(bytPlain, 0, bytPlain.Length);
            }

            Assert.Equal("テスト,test,12345", LicMgmtTools.DecryptStringFromBytes(bytEncrypted, "test passphrase", "test salt"));
            // A different passphrase gives a different key, and the padding check on the last
            // block rejects the result.
            Assert.ThrowsAny<CryptographicException>(() => LicMgmtTools.DecryptStringFromBytes(bytEncrypted, "other passphrase", "test salt"));
            // Five bytes are not a whole 16-byte block, so the decryptor throws.
            Assert.ThrowsAny<Exception>(() => LicMgmtTools.DecryptStringFromBytes(new byte[5], "test passphrase", "test salt"));
        }
    }
}
