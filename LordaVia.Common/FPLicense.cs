/*
 * Issues and checks signed license files. CreateLicense makes a new RSA key pair, signs a string
 * built from the license fields and the MD5 of a license text, and writes the license as encrypted
 * JSON. VerifyLicense decrypts that file, checks the signature against the public key stored in
 * it, and sets a status and message. Both sides build the signed string through GetHashKeyToSign,
 * so its format must stay the same for existing files to verify. Verified results are kept in a
 * static cache until ReSet replaces it.
 */
using Microsoft.Win32;
using System;
using System.Collections;

namespace LordaVia.Common
{
    /// <summary>
    /// License data written to and read from the license file; status and msg are results set by
    /// VerifyLicense and are not part of the signed content.
    /// </summary>
    public class LicenseKey
    {
        public string Ref
        {
            set
            {
                m_ref = value;
            }
            get
            {
                return m_ref;
            }
        }

        public string Name
        {
            set
            {
                m_name = value;
            }
            get
            {
                return m_name;
            }
        }

        public LicenseType Type
        {
            set
            {
                m_type = value;
            }
            get
            {
                return m_type;
            }
        }

        public string PublicKey
        {
            set
            {
                m_publickey = value;
            }
            get
            {
                return m_publickey;
            }
        }

        public string Hash
        {
            set
            {
                m_hash = value;
            }
            get
            {
                return m_hash;
            }
        }

        /// <summary>
        /// LimitTime selects how Expiry is applied in VerifyLicense: 1 marks only after-sales
        /// service as expired, 2 makes the license itself expire, and any other value never
        /// expires. Both values are part of the signed string.
        /// </summary>
        public int LimitTime { set; get; }
        public int Expiry { set; get; }
        private string m_ref = String.Empty;
        private string m_name = String.Empty;
        private LicenseType m_type = LicenseType.Free;
        private string m_publickey = string.Empty;
        private string m_hash = String.Empty;
        /// <summary>
        /// Verification result: 1 valid or free, 2 valid with service expired, -1 expired, 0
        /// invalid or unreadable.
        /// </summary>
        [NonSerialized]
        public int status = 0;
        [NonSerialized]
        public string msg = String.Empty;
    }

    public class FPLicense
    {
        /// <summary>
        /// Used both to encrypt in CreateLicense and to decrypt in VerifyLicense; both calls must
        /// use the same value for a written file to be read back.
        /// </summary>
        static string Keys = "LICENSE_FILE_KEY_PLACEHOLDER";

        /// <summary>
        /// Cache of verified LicenseKey objects keyed by the MD5 of path plus license text.
        /// Results, including failed ones, stay until ReSet, so a status is not recomputed when the
        /// date later passes Expiry.
        /// </summary>
        static Hashtable licenselist = new Hashtable();

        /// <summary>
        /// 验证数字签名
        /// </summary>
        /// <param name="licPath"></param>
        /// <param name="licenseText"></param>
        public static LicenseKey VerifyLicense(string licPath, string licenseText)
        {
            // A missing file or empty text yields a fresh free license with status 1 that is never
            // cached and never signature-checked.
            if (!FPExtend.FileExists(licPath) || String.IsNullOrEmpty(licenseText))
            {
                return new LicenseKey
                {
                    Ref = "FPFree",
                    Name = "免费版",
                    Type = LicenseType.Free,
                    status = 1
                };
            }

            string cachekey = FPUtils.MD5(licPath + licenseText);

            // A hit returns the same shared instance, so a caller changing its status or msg
            // changes it for later callers too.
            LicenseKey license = licenselist[cachekey] as LicenseKey;

            if (license != null)
            {
                return license;
            }

            //读取密文
            string licStr = FPDES.DecryptFile(licPath, Keys);

            //密文转对象
            license = FPJson.ToObject<LicenseKey>(licStr);

            //验证数字签名
            try
            {
                var rsa1 = new System.Security.Cryptography.RSACryptoServiceProvider();

                // The public key comes from the decrypted license itself; rsa1 only parses its
                // XML.
                rsa1.FromXmlString(license.PublicKey);

                System.Security.Cryptography.RSAParameters rsaParam = rsa1.ExportParameters(false);

                //需要验证的内容
                byte[] toSign = FPExtend.ToUtf8Bytes(GetHashKeyToSign(license, licenseText));

                //数字签名
                byte[] signedBytes = Convert.FromBase64String(license.Hash);

                var rsa2 = new System.Security.Cryptography.RSACryptoServiceProvider();

                // rsa2 holds only the public parameters exported above, which is all VerifyData
                // needs.
                rsa2.ImportParameters(rsaParam);

                using (var sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider())
                {
                    //验证数字签名
                    if (rsa2.VerifyData(toSign, sha1, signedBytes))
                    {
                        // Today is truncated to midnight before conversion and the comparison is
                        // strict, so a license whose Expiry equals today's value still passes.
                        // Example: an Expiry before today gives status 2 with a message when
                        // LimitTime is 1, and -1 when LimitTime is 2.
                        if (license.LimitTime == 1 && license.Expiry < FPUtils.GetTimeInt(new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day)))
                        {
                            license.status = 2;

                            license.msg = String.Format("此许可证有效，但售后服务已在{0:yyyy-MM-dd}过期。", FPUtils.ToDateTime(license.Expiry));
                        }
                        else if (license.LimitTime == 2 && license.Expiry < FPUtils.GetTimeInt(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)))
                        {
                            license.status = -1;

                            license.msg = String.Format("此许可证已在{0:yyyy-MM-dd}过期，请联系软件服务商重新购买。", FPUtils.ToDateTime(license.Expiry));
                        }
                        else
                        {
                            license.status = 1;
                        }
                    }
                    else
                    {
                        license.status = 0;

                        license.msg = "此许可证无效，请联系软件服务商购买。";
                    }
                }
            }
            catch
            {
                // Any failure while parsing the key, decoding the Base64 hash or verifying ends as
                // status 0 instead of an exception.
                license.status = 0;
                license.msg = "此许可证不可用，请联系软件服务商购买。";
            }

            // Stored whatever the status, so repeated calls with the same inputs skip decryption
            // and verification.
            licenselist[cachekey] = license;

            return license;
        }


        /// <summary>
        /// 创建包含数字签名证书的授权文件
        /// </summary>
        public static string CreateLicense(LicenseKey licenseKey, string licenseText, string licPath)
        {
            //公匙和私匙
            var rsa = new System.Security.Cryptography.RSACryptoServiceProvider();

            // A new key pair is generated on each call, so every created file carries its own
            // public key and the returned private key is the only one matching its signature.
            string privateKey = rsa.ToXmlString(true);

            string publicKey = rsa.ToXmlString(false);

            // PublicKey must be set before the file is written so VerifyLicense can read it; it is
            // not part of the signed string.
            licenseKey.PublicKey = publicKey;

            //获取Hash所需要的字符串
            byte[] toSign = FPExtend.ToUtf8Bytes(GetHashKeyToSign(licenseKey, licenseText));

            //数字签名实现
            var rsa2 = new System.Security.Cryptography.RSACryptoServiceProvider();

            rsa2.FromXmlString(privateKey);

            using (System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                // Hash is set before encryption, so the written JSON contains the Base64 SHA1 RSA
                // signature.
                licenseKey.Hash = Convert.ToBase64String(rsa2.SignData(toSign, sha1));
            }

            //加密保存
            FPDES.EncryptFile(licPath, FPExtend.ToJson(licenseKey), Keys);

            //公钥用于其他方验证用，私钥用于生成许可证使用
            return privateKey;
        }

        /// <summary>
        /// Drops every cached verification so the next VerifyLicense call re-reads and re-checks
        /// the file, for example after the file or the date changes.
        /// </summary>
        public static void ReSet()
        {
            licenselist = new Hashtable();
        }

        /// <summary>
        /// 将Ref、Name、LimitTime、Expiry、Type及授权文本的MD5值合并作为验证的字符串
        /// </summary>
        /// <param name="licensekey">许可证</param>
        /// <param name="licenseText">授权文本</param>
        /// <returns></returns>
        private static string GetHashKeyToSign(LicenseKey licensekey, string licenseText)
        {
            // Example: Ref "A", Name "B", LimitTime 2, Expiry 100, Type Free gives
            // "A:B:2:100:Free:" followed by the MD5 of licenseText. PublicKey and Hash are not
            // included, and a change to any included field makes the signature fail.
            return String.Format("{0}:{1}:{2}:{3}:{4}:{5}", licensekey.Ref, licensekey.Name, licensekey.LimitTime, licensekey.Expiry, licensekey.Type, FPUtils.MD5(licenseText));
        }
    }
}
