/*
 * Creates RSA key pairs with BouncyCastle and encrypts or decrypts UTF-8 strings with the .NET RSA
 * provider, passing keys between the two libraries as Base64 DER text. Generate writes the private
 * key as PKCS#8 and the public key as X.509 SubjectPublicKeyInfo. Encrypt and Decrypt parse those
 * same encodings through BouncyCastle's key factories before converting them to RSAParameters.
 * DebugEncryption logs a sample exchange built from fixed keys and a sample token.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.Security;
using UnityEngine;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Utilities.IO.Pem;
using Org.BouncyCastle.X509;

public class DUELSEncryption
{
    /// <summary>
    /// Holds both keys as Base64 strings; either may be null when built through the constructor
    /// defaults.
    /// </summary>
    public class KeyPair
    {
        public readonly string Public;
        public readonly string Private;

        public KeyPair(string publicKey = null, string privateKey = null)
        {
            this.Public = publicKey;
            this.Private = privateKey;
        }

        /// <summary>
        /// keySize is in bits. The default of 1024 gives a 128-byte modulus, which caps an
        /// encrypted payload at 117 bytes under PKCS#1 v1.5 padding.
        /// </summary>
        public static KeyPair Generate(short keySize = 1024)
        {
            //Generate the key pair
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            // SecureRandom supplies the randomness for prime generation.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), keySize));
            AsymmetricCipherKeyPair keyPair = generator.GenerateKeyPair();

            #region Private key

            //Generate private key
            PrivateKeyInfo PKCS8PrivateKey = PrivateKeyInfoFactory.CreatePrivateKeyInfo(keyPair.Private);
            // These PKCS#8 DER bytes are what Decrypt passes to PrivateKeyFactory after Base64
            // decoding.
            byte[] serializedPrivateBytes = PKCS8PrivateKey.ToAsn1Object().GetDerEncoded();
            string privateToSave = Convert.ToBase64String(serializedPrivateBytes);

            #endregion Private key

            #region Public Key

            //Generate public key
            var X509PublicKey = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyPair.Public);
            // SubjectPublicKeyInfo DER is the form that PublicKeyFactory reads back in Encrypt.
            byte[] serializedPublicBytes = X509PublicKey.ToAsn1Object().GetDerEncoded();
            string publicToSave = Convert.ToBase64String(serializedPublicBytes);

            #endregion Public Key

            return new KeyPair(publicToSave, privateToSave);
        }
    }

    public class Crypto
    {
        /// <summary>
        /// A method that RSA encrypt the string to be sent
        /// </summary>
        /// <param name="publicKey">The public key to encrypt with</param>
        /// <param name="payload">The string to be encrypted</param>
        /// <returns> Returns the encryptedData </returns>
        public static string Encrypt(string publicKey, string payload)
        {
            // The cast expects an RSA key; any other key type in the decoded input throws
            // InvalidCastException.
            RsaKeyParameters rsaKeyParameters = (RsaKeyParameters)Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
            RSAParameters rsaParameters = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(rsaKeyParameters);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaParameters);

            // false selects PKCS#1 v1.5 padding rather than OAEP. The padding is random, so
            // encrypting the same payload twice gives different output. The UTF-8 payload must fit
            // in the modulus length minus 11 bytes, or the provider throws CryptographicException.
            byte[] data = rsa.Encrypt(Encoding.UTF8.GetBytes(payload), false);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// A method that RSA Decrypt the encrypted string
        /// </summary>
        /// <param name="encryptedPayload">The encrypted string to be Decrypted</param>
        /// <returns> Returns a Decrypted string </returns>
        public static string Decrypt(string privateKey, string encryptedPayload)
        {
            // The private key must carry CRT parameters, as the PKCS#8 keys from Generate do; the
            // cast fails otherwise.
            RsaPrivateCrtKeyParameters rsaKeyParameters = (RsaPrivateCrtKeyParameters)Org.BouncyCastle.Security.PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey));
            RSAParameters rsaParameters = Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(rsaKeyParameters);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaParameters);

            // The padding mode must match Encrypt's. Ciphertext from another key or mode throws
            // CryptographicException instead of returning text.
            byte[] data = rsa.Decrypt(Convert.FromBase64String(encryptedPayload), false);
            return Encoding.UTF8.GetString(data);
        }
    }

    /// <summary>
    /// Logs each step in turn: the fixed keys, a fresh key pair whose public key is encrypted with
    /// the game key, the sample token decrypted with the new private key, and that result encrypted
    /// again with the game key.
    /// </summary>
    public static void DebugEncryption()
    {
        string gamePublicKey =      "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAvhExEaJSdGPQ493/wWae69F+nz7R3KPbrPQYXDHzJnJDWhsudt5rep5mqS11ZxLiUa+Xbe8tl+Yw3MrroEo7AaS1e7wW+7WBAk+yG/S35hLHgmUZJecKVe3uzC46AsgWp/ApHJ9bsZu43QawcY4azswCf2iyRHl2mKfDZl7YN0T23jekiMfIzCCCkvC/iTddBUtez7iFbiLaG6r1w6AU1f3rdzmtwQCpZq87KVr9o0ZhYFOVOUUoh2SndgVz1bhVJY3qB48k0hS4DgXsjjr1AcLd/12VFP2M22qyvvLwaMYAysD0ZuvUPiHX7w1YPfxvIxjVIDaHOdfk69CanCoUzQIDAQAB";
        string clientPublicKey =    "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC8K3aXa7Qmhe4H9zaGqNaDazz9LId9ZrDNAwciTPJm/WZqJho2a2sceaNBW+Rl1TLdH7HFqhSn8S3osDHo1i+31dzEVZkFVYV58f11u5XdY4xPVJA1omUtayejG07pCkVnrNx8hvSdfF5m8XlTksjLY8CZOLKLpFgP1mrfbwZ0yQIDAQAB";
        Debug.Log("gamePublicKey: " + gamePublicKey + "\nclientPublicKey: " + clientPublicKey);

        // Each call generates a new pair, so the encrypted request differs from run to run.
        DUELSEncryption.KeyPair encryptionKeys = DUELSEncryption.KeyPair.Generate();

        string encryptedPayloadRequest = DUELSEncryption.Crypto.Encrypt(gamePublicKey, encryptionKeys.Public);
        Debug.Log("encryptedPayloadRequest: " + encryptedPayloadRequest);

        string playerTokenExample = "OWoYD5OckEAuh5J4YdlLKV75qgxJMEWnwwGI9e9PxycdfYQhiOZSWsoBjbclsbhQ8lVs0PLTUruXu8+5i+LYndPE6IWdTo1bJWK3MuMclgCTKxmLa1UxUkz/zyViu5nSIcb2XlQXiMOfml6fMYsw8A+P1iaqXDRdQid6GESiZGA=";
        string gameToken = DUELSEncryption.Crypto.Decrypt(encryptionKeys.Private, playerTokenExample);    //Unwrap the game token the player recieved
        Debug.Log("playerTokenExample: " + gameToken);

        //Using authToken encrypted with game public key
        string encryptedAuthTokenExample = DUELSEncryption.Crypto.Encrypt(gamePublicKey, gameToken);
        Debug.Log("encryptedAuthTokenExample: " + encryptedAuthTokenExample);
    }
}
