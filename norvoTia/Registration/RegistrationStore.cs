/*
 * Keeps a small registration record as RSA-encrypted XML in file a27 under folder a1955 of the
 * common application data folder. BuildRecordElement makes a root element with attributes time, d
 * and l, and SaveRecord encrypts and writes it. LoadRecordDocument reads and decrypts the record.
 * GetStatusValue and IsEnabled read d and l from it, while SetStatusValue and SetEnabledFlag
 * change one attribute and write the whole document back. The key strings are loaded in the static
 * constructor, and EncryptText and DecryptText both rely on them.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;


using System.ComponentModel;

namespace Registration
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class RegistrationStore
    {

        [MethodImpl(MethodImplOptions.NoInlining)] internal RegistrationStore() : base()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)] static RegistrationStore()
        {
            LicenseManager.Validate(typeof(RegistrationStore));
            // EncryptText imports the first string and DecryptText the second, so they must form
            // one key pair for a saved record to be read back.
            publicKeyXml = Resources.StringTable.GetString2(16956);
            privateKeyXml = Resources.StringTable.GetString2(17446);
        }
        internal XmlElement BuildRecordElement()
        {
            DateTime now = DateTime.Now;

            XmlDocument mydoc = new XmlDocument();
            // This overload takes a local name and a namespace URI, so OuterXml carries an xmlns
            // attribute with "key_doc_1048".
            XmlElement root = mydoc.CreateElement("register1844", "key_doc_1048");

            XmlAttribute x_time = mydoc.CreateAttribute("time");
            // Day, month and year are joined with colons and no zero padding, so a single-digit
            // day or month gives one digit.
            x_time.Value = now.Day + ":" + now.Month + ":" + now.Year;
            root.Attributes.Append(x_time);

            XmlAttribute x_d = mydoc.CreateAttribute("d");
            // A new record starts with d set to "demo" and l set to "year".
            x_d.Value = "demo";
            root.Attributes.Append(x_d);

            XmlAttribute x_l = mydoc.CreateAttribute("l");
            x_l.Value = "year";
            root.Attributes.Append(x_l);

            return root;
        }
        /// <summary>
        /// Writes a fresh default record. StreamWriter on a path overwrites any existing file.
        /// </summary>
        internal void SaveRecord(bool flag)
        {
            string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string dir = Path.Combine(folderpath, "a1955");
            XmlElement root = BuildRecordElement();
            string xml = root.OuterXml;
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string f = Path.Combine(dir, "a27");
                // The XML is encrypted as a single RSA block. OAEP with SHA-1 on a 2048-bit key
                // allows at most 256 − 2×20 − 2 = 214 bytes of UTF-8. Longer text makes Encrypt
                // throw, the catch below drops the exception, and no file is written.
                string res = EncryptText(xml);
                StreamWriter w = new StreamWriter(f);
                // The base64 text goes on one line because LoadRecordDocument reads back only the
                // first line.
                w.WriteLine(res);
                w.Close();
            }
            catch (Exception)
            {
            }
        }
        internal string GetStatusValue()
        {
            XmlDocument doc = LoadRecordDocument();
            // A missing file, or one that fails to decrypt or parse, reports "demo".
            if (doc == null || doc.DocumentElement == null) { return "demo"; }
            // The first attribute named d decides the result.
            for (int m = 0; m < doc.DocumentElement.Attributes.Count; m++)
            {
                if (doc.DocumentElement.Attributes[m].Name == "d")
                {
                    return doc.DocumentElement.Attributes[m].Value;
                }
            }
            return "demo";
        }
        /// <summary>
        /// Returns true only when l is exactly "year". Any other value, a missing l, or a missing
        /// record gives false.
        /// </summary>
        internal bool IsEnabled()
        {
            XmlDocument doc = LoadRecordDocument();
            if (doc == null || doc.DocumentElement == null) { return false; }
            for (int m = 0; m < doc.DocumentElement.Attributes.Count; m++)
            {
                if (doc.DocumentElement.Attributes[m].Name == "l")
                {
                    if (doc.DocumentElement.Attributes[m].Value == "year")
                    {
                        return true;
                    }
                    else { return false; }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null when the file is absent. If reading, decrypting or parsing throws, the
        /// exception is dropped and an empty document is returned whose DocumentElement is null.
        /// This is why the getters check both.
        /// </summary>
        internal XmlDocument LoadRecordDocument()
        {
            string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string dir = Path.Combine(folderpath, "a1955");
            XmlDocument doc = new XmlDocument();
            try
            {
                string f = Path.Combine(dir, "a27");
                if (!File.Exists(f))
                {
                    return null;
                }
                StreamReader r = new StreamReader(f);
                string xml = r.ReadLine();
                r.Close();
                // DecryptText throws FormatException for bad base64 and CryptographicException for
                // a wrong key; either one lands in the catch below.
                string deres = DecryptText(xml);
                doc.LoadXml(deres);
            }
            catch (Exception)
            {
            }
            return doc;
        }
        /// <summary>
        /// demoOff true writes "DemoOff", and false writes "demo". Only an existing d attribute is
        /// changed. If there is none, the document is saved without it.
        /// </summary>
        internal void SetStatusValue(bool demoOff)
        {
            string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string dir = Path.Combine(folderpath, "a1955");
            XmlDocument doc = LoadRecordDocument();
            for (int m = 0; m < doc.DocumentElement.Attributes.Count; m++)
            {
                if (doc.DocumentElement.Attributes[m].Name == "d")
                {
                    if (!demoOff)
                    {
                        doc.DocumentElement.Attributes[m].Value = "demo";
                    }
                    else
                    {
                        doc.DocumentElement.Attributes[m].Value = "DemoOff";
                    }
                }
            }
            // The whole loaded document is serialized, encrypted and written over the old file, so
            // all other attributes are kept.
            string xml = doc.OuterXml;
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string f = Path.Combine(dir, "a27");
                string res = EncryptText(xml);
                StreamWriter w = new StreamWriter(f);
                w.WriteLine(res);
                w.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// yearly true writes "year", and false writes "lifecyle". IsEnabled returns true only for
        /// "year".
        /// </summary>
        internal void SetEnabledFlag(bool yearly)
        {
            string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string dir = Path.Combine(folderpath, "a1955");
            XmlDocument doc = LoadRecordDocument();
            for (int m = 0; m < doc.DocumentElement.Attributes.Count; m++)
            {
                if (doc.DocumentElement.Attributes[m].Name == "l")
                {
                    if (yearly)
                    {
                        doc.DocumentElement.Attributes[m].Value = "year";
                    }
                    else
                    {
                        doc.DocumentElement.Attributes[m].Value = "lifecyle";
                    }
                }
            }
            string xml = doc.OuterXml;
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string f = Path.Combine(dir, "a27");

                string res = EncryptText(xml);
                StreamWriter w = new StreamWriter(f);
                w.WriteLine(res);
                w.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// RSA Encrypt
        /// </summary>
        internal static string EncryptText(string text)
        {
            // The text becomes UTF-8 bytes, is encrypted with the imported public key using OAEP
            // padding (the true argument), and is returned as base64.
            byte[] Buffer = System.Text.Encoding.UTF8.GetBytes(text);
            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(2048))
            {
                try
                {
                    // Importing the public key replaces the 2048-bit key pair that the constructor
                    // generated.
                    RSA.FromXmlString(publicKeyXml.ToString());
                    byte[] EncryptedData = RSA.Encrypt(Buffer, true);
                    string result = Convert.ToBase64String(EncryptedData);
                    return result;
                }
                finally
                {
                    // Setting PersistKeyInCsp to false keeps the key from being retained in a key
                    // container after Dispose. It is in finally so it also runs when Encrypt
                    // throws.
                    RSA.PersistKeyInCsp = false;
                }
            }
        }
        /// <summary>
        /// RSA Decrypt
        /// </summary>
        internal static string DecryptText(string text)
        {
            // This reverses EncryptText: base64-decode, OAEP-decrypt with the private key, then
            // decode the bytes as UTF-8.
            byte[] Buffer = System.Text.Encoding.UTF8.GetBytes(text);
            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(2048))
            {
                try
                {
                    string cipherText = text;
                    // The private key must match the public key used by EncryptText, or Decrypt
                    // throws.
                    RSA.FromXmlString(privateKeyXml);
                    byte[] Data2Decrypt = Convert.FromBase64String(cipherText);
                    byte[] PlainText = RSA.Decrypt(Data2Decrypt, true);
                    string plaintext = System.Text.Encoding.UTF8.GetString(PlainText);
                    return plaintext.ToString();
                }
                finally
                {
                    // This runs even when decryption fails, so the imported key is not left
                    // persisted.
                    RSA.PersistKeyInCsp = false;
                }
            }
        }
        /// <summary>
        /// Both key strings are set once in the static constructor and only read afterwards.
        /// </summary>
        private static string publicKeyXml;
        private static string privateKeyXml;
    }
}
