using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save files' encryption: AES-GCM with a key derived from the password and a salt kept in the file,
/// so data written under another password fails to decrypt.
/// </summary>
public static class AesCryptgraphy
{
    const int saltSize = 16;
    const int nonceSize = 12;
    const int tagSize = 16;
    const int iterations = 10000;

    /// <summary>
    /// Must be set before the first Encrypt or Decrypt.
    /// </summary>
    public static string password { get; set; }

    static byte[] DeriveKey(byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, iterations, HashAlgorithmName.SHA256, 32);
    }

    /// <summary>
    /// salt | nonce | tag | cipher text
    /// </summary>
    public static byte[] Encrypt(byte[] data)
    {
        var result = new byte[saltSize + nonceSize + tagSize + data.Length];
        var salt = new Span<byte>(result, 0, saltSize);
        var nonce = new Span<byte>(result, saltSize, nonceSize);
        RandomNumberGenerator.Fill(salt);
        RandomNumberGenerator.Fill(nonce);
        using (var aes = new AesGcm(DeriveKey(salt.ToArray()), tagSize))
        {
            aes.Encrypt(nonce, data, new Span<byte>(result, saltSize + nonceSize + tagSize, data.Length), new Span<byte>(result, saltSize + nonceSize, tagSize));
        }
        return result;
    }

    /// <summary>
    /// Throws CryptographicException when the data was written under another password or was altered.
    /// </summary>
    public static byte[] Decrypt(byte[] data)
    {
        int headerSize = saltSize + nonceSize + tagSize;
        if (data.Length < headerSize) { throw new CryptographicException("data too short"); }
        var result = new byte[data.Length - headerSize];
        using (var aes = new AesGcm(DeriveKey(data.AsSpan(0, saltSize).ToArray()), tagSize))
        {
            aes.Decrypt(data.AsSpan(saltSize, nonceSize), data.AsSpan(headerSize), data.AsSpan(saltSize + nonceSize, tagSize), result);
        }
        return result;
    }

    public static byte[] EncryptString(string text) { return Encrypt(Encoding.UTF8.GetBytes(text)); }
    public static string DecryptString(byte[] data) { return Encoding.UTF8.GetString(Decrypt(data)); }
}
