/*
 * Counts down a 30-day trial from a first-run date kept in the current user's registry, and checks
 * a license file whose first two lines are signed with the RSA key embedded here.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Calvirix.Hipaa.Util
{
    static class CTrial
    {
        public static int Left(string product)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Calvirix\" + product))
            {
                // The first call for a product records today's date, so the trial starts on first
                // use.
                if (key.GetValue("Start") == null)
                    key.SetValue("Start", DateTime.Today.ToString("yyyy-MM-dd"));
                DateTime start = DateTime.ParseExact((string)key.GetValue("Start"), "yyyy-MM-dd", null);
                // A start date 31 days back gives 30 - 31 = -1, which Math.Max turns into 0.
                return Math.Max(0, 30 - (DateTime.Today - start).Days);
            }
        }
    }

    static class CLicense2
    {
        const string PublicKey = "<RSAKeyValue><Modulus>ndY0NIljHakxBEysRj0kKoYHkl0Q080PrUxRms4Kc/XeHJfDid7/Ied494oQMQ4tm4481rZ1OKd0+finL37dkUtbZ4HnXR2TTVH0+rqMN++S8xvGD5S9MORQWgZpCmFu5ziQMefNlYTlPlE5u4IDu8jakNA50b0isa30pyjCd3WymFFFP+ry49SO9n+Oze2sHKB8S3U3STtFbMvHpzDvunGPRW7ETEoqDjxKJcQPXf7X9JyASlftcRKyxeDTtGMqMDOBAdlatSFidlUQYLKtHwT0kmINSxDSGuGvG2+jMJQC+Y6ZebP4nSDZB+s1aNhDoSuvbCRSe8y7SSwhs4W9IQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        // Lines: product, buyer, base64 RSA SHA-256 signature of the first two lines.
        public static bool ValidLicenseFile(string file, string product, out string buyer)
        {
            // Buyer stays null on every refusal and is set only after the signature verifies.
            buyer = null;
            string[] lines = File.ReadAllLines(file);
            if (lines.Length < 3 || lines[0] != product)
                return false;
            byte[] signature;
            try { signature = Convert.FromBase64String(lines[2]); }
            catch (FormatException) { return false; }
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(PublicKey);
                // The signed data is the product and buyer lines joined by one LF, so CRLF line
                // endings in the file do not change what is verified, since ReadAllLines strips
                // either ending.
                if (!rsa.VerifyData(Encoding.UTF8.GetBytes(lines[0] + "\n" + lines[1]), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    return false;
            }
            buyer = lines[1];
            return true;
        }
    }
}
