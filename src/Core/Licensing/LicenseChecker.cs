/*
 * Signs and verifies license keys. GenerateLicense serializes a LicenseInfo to JSON, signs the
 * UTF-8 bytes with RSA over SHA-256, and packs the key as Base64(json) + "." + Base64(signature).
 * ValidateLicense reverses this with the public key and returns the info only when the signature
 * matches. Expiry and hardware ID are not checked here.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace RhinoTool.Core.Licensing
{
    public static class LicenseChecker
    {
        public static string GenerateLicense(LicenseInfo info, string privateKeyXml)
        {
            string jsonString = JsonSerializer.Serialize(info);
            byte[] dataBytes = Encoding.UTF8.GetBytes(jsonString);

            // The 2048 key size is replaced once FromXmlString loads the supplied key.
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.FromXmlString(privateKeyXml);
                byte[] signatureBytes = rsa.SignData(dataBytes, CryptoConfig.MapNameToOID("SHA256"));
                
                string dataBase64 = Convert.ToBase64String(dataBytes);
                string signatureBase64 = Convert.ToBase64String(signatureBytes);
                
                // Standard Base64 never contains '.', so this single dot is what ValidateLicense
                // splits on.
                return dataBase64 + "." + signatureBase64;
            }
        }

        public static LicenseInfo ValidateLicense(string licenseKey, string publicKeyXml)
        {
            try
            {
                var parts = licenseKey.Split('.');
                // A key without exactly one dot is rejected.
                if (parts.Length != 2) return null;

                byte[] dataBytes = Convert.FromBase64String(parts[0]);
                byte[] signatureBytes = Convert.FromBase64String(parts[1]);

                using (var rsa = new RSACryptoServiceProvider(2048))
                {
                    rsa.FromXmlString(publicKeyXml);
                    bool isValid = rsa.VerifyData(dataBytes, CryptoConfig.MapNameToOID("SHA256"), signatureBytes);
                    // The signature is checked over the raw decoded bytes, so the JSON is parsed
                    // only after it matches.
                    if (!isValid) return null;

                    string jsonString = Encoding.UTF8.GetString(dataBytes);
                    return JsonSerializer.Deserialize<LicenseInfo>(jsonString);
                }
            }
            catch
            {
                // Every failure returns null, the same result as a signature mismatch. This covers
                // bad Base64, malformed key XML, invalid JSON and a null key.
                return null;
            }
        }
    }
}
