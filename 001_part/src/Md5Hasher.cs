using System;
using System.Collections;

/// <summary>
/// The hash state lives in static fields that ComputeDigest resets, so one digest must finish
/// before another starts.
/// </summary>
public class Md5Hasher
{
    /// Constants for transformations for rounds one, two, three, and four.
    private const int S11 = 7, S12 = 12, S13 = 17, S14 = 22;
    /// <summary>
    /// Each round cycles through its four rotate amounts. Changing any of them changes every
    /// digest, and stored tokens would stop matching.
    /// </summary>
    private const int S21 = 5, S22 = 9, S23 = 14, S24 = 20;
    private const int S31 = 4, S32 = 11, S33 = 16, S34 = 23;
    private const int S41 = 6, S42 = 10, S43 = 15, S44 = 21;

    /// State values of the hash.
    private static uint stateA, stateB, stateC, stateD;

    /// Basic MD5 functions.
    /// <param name="x">Unsigned 32-bit values to be transformed.</param>
    /// <param name="y">Unsigned 32-bit values to be transformed.</param>
    /// <param name="z">Unsigned 32-bit values to be transformed.</param>
    /// <returns>The transformed UInt32 value.</returns>
    private static uint FuncF(uint x, uint y, uint z)
    {
        // For each bit, takes y where x is 1 and z where x is 0.
        return (x & y) | (~x & z);
    }

    private static uint FuncG(uint x, uint y, uint z)
    {
        // For each bit, takes x where z is 1 and y where z is 0.
        return (x & z) | (y & ~z);
    }

    private static uint FuncH(uint x, uint y, uint z)
    {
        return x ^ y ^ z;
    }

    private static uint FuncI(uint x, uint y, uint z)
    {
        return y ^ (x | ~z);
    }

    /// Runs the four main rounds of the transform operations.
    /// Unsigned 32-bit values to be transformed.
    private static void RoundF(ref uint a, uint b, uint c, uint d, uint x, int shift, uint t)
    {
        a += FuncF(b, c, d) + x + t;
        // Rotate left. Shifts here range from 4 to 23, so neither shift count is 0 or 32. The
        // additions above rely on uint wrapping modulo 2^32 and would throw in a checked context.
        a = (a << shift) | (a >> (32 - shift));
        a += b;
    }

    private static void RoundG(ref uint a, uint b, uint c, uint d, uint x, int shift, uint t)
    {
        a += FuncG(b, c, d) + x + t;
        a = (a << shift) | (a >> (32 - shift));
        a += b;
    }

    private static void RoundH(ref uint a, uint b, uint c, uint d, uint x, int shift, uint t)
    {
        a += FuncH(b, c, d) + x + t;
        a = (a << shift) | (a >> (32 - shift));
        a += b;
    }

    private static void RoundI(ref uint a, uint b, uint c, uint d, uint x, int shift, uint t)
    {
        a += FuncI(b, c, d) + x + t;
        a = (a << shift) | (a >> (32 - shift));
        a += b;
    }

    /// Initializes the main data block that gets passed between OpCodes.
    private static void InitializeState()
    {
        // Initialize the values for the MD5 Hash.
        stateA = 0x67452301;
        // The four state words must start from these fixed values for the output to be MD5.
        stateB = 0xEFCDAB89;
        stateC = 0x98BADCFE;
        stateD = 0x10325476;
    }

    /// Converts the passed block to binary data.
    /// <param name="data">The block to convert.</param>
    /// <returns>An array of data to be worked with.</returns>
    private static uint[] PadMessage(byte[] data)
    {
        // Computes the number of zero bytes to be added.
        int extraZeros = 0;
        int addPadByte = 1;
        int totalLength = 0;

        // Gets the number of bytes in the file.
        int byteLength = data.Length;

        // remainder = byteLength mod 64
        int remainder = byteLength % 64;

        #region Calculates Zero Bytes

        // Divide the binary data in up to 64 byte chunks.
        if (remainder < 56)
        {
            // (56 - 1) - remainder
            extraZeros = 55 - remainder;

            // byteLength - remainder + 64
            totalLength = byteLength - remainder + 64;
        }
        else if (remainder == 56)
        {
            extraZeros = 0;
            addPadByte = 0;

            // byteLength + 8
            totalLength = byteLength + 8;
        }
        else
        {
            // (64 - 1) - remainder + 56
            extraZeros = (63 - remainder) + 56;

            // byteLength + 64 - remainder + 64
            totalLength = byteLength + 64 - remainder + 64;
        }

        #endregion

        // Creates an ArrayList to add the new bytes to and store the final
        // byte array.
        ArrayList bytes = new ArrayList(data);

        // Marks where the message ends, so inputs differing only in trailing zero bytes pad
        // differently.
        if (addPadByte == 1)
            bytes.Add((byte)128);

        // Compute the zero bytes and add them to the array.
        int i;
        for (i = 0; i < extraZeros; i++)
            bytes.Add((byte)0);

        // Create the block for processing.
        ulong bitLength = (ulong)byteLength * 8;
        // Bit length in little-endian order. For a 3-byte input, 24 gives b0 = 0x18 and b1..b7 =
        // 0.
        byte b0  = (byte)(bitLength & 0xFF);
        byte b1  = (byte)((bitLength >> 8) & 0xFF);
        byte b2  = (byte)((bitLength >> 16) & 0xFF);
        byte b3  = (byte)((bitLength >> 24) & 0xFF);
        byte b4  = (byte)((bitLength >> 32) & 0xFF);
        byte b5  = (byte)((bitLength >> 40) & 0xFF);
        byte b6  = (byte)((bitLength >> 48) & 0xFF);
        byte b7  = (byte)(bitLength >> 56);

        bytes.Add(b0);
        bytes.Add(b1);
        bytes.Add(b2);
        bytes.Add(b3);
        bytes.Add(b4);
        bytes.Add(b5);
        bytes.Add(b6);
        bytes.Add(b7);

        // Convert the list to an array of bytes.
        byte[] padded = (byte[])bytes.ToArray(typeof(byte));

        // Convert the bytes in to uints.
        uint[] words = new uint[totalLength / 4];
        long byteIndex = 0, wordIndex = 0;
        // Little-endian packing: bytes 01 02 03 04 become 0x04030201. For remainder 3, the total
        // is 64 bytes, which gives 16 words and exactly one Transform block.
        for (; byteIndex < totalLength; byteIndex += 4, wordIndex++)
            words[wordIndex] = padded[byteIndex] + (((uint)padded[byteIndex + 1]) << 8) + (((uint)padded[byteIndex + 2]) << 16) + (((uint)padded[byteIndex + 3]) << 24);
        return words;
    }

    /// Convert the binary data to a binary hash.
    /// <param name="block">The data to convert.</param>
    /// <returns>A converted block.</returns>
    private static uint[] Transform(uint[] block)
    {
        // Local variables.
        uint a, b, c, d;
        int i;
        // block.Length must be a multiple of 16, or the indexing below runs past the end.
        for (i = 0; i < block.Length; i += 16)
        {
            // Save the states of the data.
            a = stateA;
            // The working copy is added back into the state after the four rounds.
            b = stateB;
            c = stateC;
            d = stateD;

            // Perform the first round of hashing.
            RoundF(ref a, b, c, d, block[i + 0], S11, 0xD76AA478);
            // Each step rotates the roles a, d, c, b. Word order is sequential in round one,
            // (1+5i) mod 16 in round two, (5+3i) mod 16 in round three and 7i mod 16 in round
            // four.
            RoundF(ref d, a, b, c, block[i + 1], S12, 0xE8C7B756);
            RoundF(ref c, d, a, b, block[i + 2], S13, 0x242070DB);
            RoundF(ref b, c, d, a, block[i + 3], S14, 0xC1BDCEEE);
            RoundF(ref a, b, c, d, block[i + 4], S11, 0xF57C0FAF);
            RoundF(ref d, a, b, c, block[i + 5], S12, 0x4787C62A);
            RoundF(ref c, d, a, b, block[i + 6], S13, 0xA8304613);
            RoundF(ref b, c, d, a, block[i + 7], S14, 0xFD469501);
            RoundF(ref a, b, c, d, block[i + 8], S11, 0x698098D8);
            RoundF(ref d, a, b, c, block[i + 9], S12, 0x8B44F7AF);
            RoundF(ref c, d, a, b, block[i + 10], S13, 0xFFFF5BB1);
            RoundF(ref b, c, d, a, block[i + 11], S14, 0x98C57DEB);
            RoundF(ref a, b, c, d, block[i + 12], S11, 0x6B901122);
            RoundF(ref d, a, b, c, block[i + 13], S12, 0xFD987193);
            RoundF(ref c, d, a, b, block[i + 14], S13, 0xA679438E);
            RoundF(ref b, c, d, a, block[i + 15], S14, 0x49B40821);

            // Perform the second round of hashing.
            RoundG(ref a, b, c, d, block[i + 1], S21, 0xF61E2562);
            RoundG(ref d, a, b, c, block[i + 6], S22, 0xC040B340);
            RoundG(ref c, d, a, b, block[i + 11], S23, 0x265E5A51);
            RoundG(ref b, c, d, a, block[i + 0], S24, 0xE9B6C7AA);
            RoundG(ref a, b, c, d, block[i + 5], S21, 0xD62F105D);
            RoundG(ref d, a, b, c, block[i + 10], S22, 0x2441453);
            RoundG(ref c, d, a, b, block[i + 15], S23, 0xD8A1E681);
            RoundG(ref b, c, d, a, block[i + 4], S24, 0x7E3DBF8C);
            RoundG(ref a, b, c, d, block[i + 9], S21, 0x21E1CDE6);
            RoundG(ref d, a, b, c, block[i + 14], S22, 0xC33707D6);
            RoundG(ref c, d, a, b, block[i + 3], S23, 0xF4D50D87);
            RoundG(ref b, c, d, a, block[i + 8], S24, 0x455A14ED);
            RoundG(ref a, b, c, d, block[i + 13], S21, 0xA9E3E905);
            RoundG(ref d, a, b, c, block[i + 2], S22, 0xFCEFA3F8);
            RoundG(ref c, d, a, b, block[i + 7], S23, 0x676F02D9);
            RoundG(ref b, c, d, a, block[i + 12], S24, 0x8D2A4C8A);

            // Perform the third round of hashing.
            RoundH(ref a, b, c, d, block[i + 5], S31, 0xFFFA3942);
            RoundH(ref d, a, b, c, block[i + 8], S32, 0x8771F681);
            RoundH(ref c, d, a, b, block[i + 11], S33, 0x6D9D6122);
            RoundH(ref b, c, d, a, block[i + 14], S34, 0xDF5E83C0);
            RoundH(ref a, b, c, d, block[i + 1], S31, 0xA4BEEA44);
            RoundH(ref d, a, b, c, block[i + 4], S32, 0x4BDECFA9);
            RoundH(ref c, d, a, b, block[i + 7], S33, 0xF6BB4B60);
            RoundH(ref b, c, d, a, block[i + 10], S34, 0xBEBFBC70);
            RoundH(ref a, b, c, d, block[i + 13], S31, 0x289B7EC6);
            RoundH(ref d, a, b, c, block[i + 0], S32, 0xEAA127FA);
            RoundH(ref c, d, a, b, block[i + 3], S33, 0xD4EF3085);
            RoundH(ref b, c, d, a, block[i + 6], S34, 0x4881D05);
            RoundH(ref a, b, c, d, block[i + 9], S31, 0xD9D4D039);
            RoundH(ref d, a, b, c, block[i + 12], S32, 0xE6DB99E5);
            RoundH(ref c, d, a, b, block[i + 15], S33, 0x1FA27CF8);
            RoundH(ref b, c, d, a, block[i + 2], S34, 0xC4AC5665);

            // Perform the fourth round of hashing.
            RoundI(ref a, b, c, d, block[i + 0], S41, 0xF4292244);
            RoundI(ref d, a, b, c, block[i + 7], S42, 0x432AFF97);
            RoundI(ref c, d, a, b, block[i + 14], S43, 0xAB9423A7);
            RoundI(ref b, c, d, a, block[i + 5], S44, 0xFC93A039);
            RoundI(ref a, b, c, d, block[i + 12], S41, 0x655B59C3);
            RoundI(ref d, a, b, c, block[i + 3], S42, 0x8F0CCC92);
            RoundI(ref c, d, a, b, block[i + 10], S43, 0xFFEFF47D);
            RoundI(ref b, c, d, a, block[i + 1], S44, 0x85845DD1);
            RoundI(ref a, b, c, d, block[i + 8], S41, 0x6FA87E4F);
            RoundI(ref d, a, b, c, block[i + 15], S42, 0xFE2CE6E0);
            RoundI(ref c, d, a, b, block[i + 6], S43, 0xA3014314);
            RoundI(ref b, c, d, a, block[i + 13], S44, 0xE480111A);
            RoundI(ref a, b, c, d, block[i + 4], S41, 0xF7537E82);
            RoundI(ref d, a, b, c, block[i + 11], S42, 0xBD3AF235);
            RoundI(ref c, d, a, b, block[i + 2], S43, 0x2AD7D2BB);
            RoundI(ref b, c, d, a, block[i + 9], S44, 0xEB86D391);

            // Re-assign the new sources.
            stateA += a;
            // Adding rather than assigning carries every earlier block into the result.
            stateB += b;
            stateC += c;
            stateD += d;
        }

        // Create the new binary data.
        uint[] result = new uint[4];
        // Output word order is A, B, C, D.
        result[0] = stateA;
        result[1] = stateB;
        result[2] = stateC;
        result[3] = stateD;
        return result;
    }

    /// Hashes the buffer using the MD5 algorithm.
    /// <param name="data">The buffer.</param>
    /// <returns>The MD5 hash of the buffer.</returns>
    public static byte[] ComputeDigest(byte[] data)
    {
        // Initialize the data buffers.
        InitializeState();

        // Convert the byte data to 32-bit unsigned integers for processing.
        uint[] words = PadMessage(data);

        // Process the data in 64-byte chunks.
        uint[] state = Transform(words);
        byte[] digest = new byte[state.Length * 4];
        int wordIndex = 0, byteIndex = 0;
        while (wordIndex < state.Length)
        {
            // Each word is written low byte first, giving a 16-byte digest.
            digest[byteIndex] = (byte)(state[wordIndex] & 0xFF);
            digest[byteIndex + 1] = (byte)((state[wordIndex] >> 8) & 0xFF);
            digest[byteIndex + 2] = (byte)((state[wordIndex] >> 16) & 0xFF);
            digest[byteIndex + 3] = (byte)(state[wordIndex] >> 24);
            wordIndex++;
            byteIndex += 4;
        }

        return digest;
    }

    /// Returns the formatted string of the key values.
    /// <param name="digest">The results of the hash.</param>
    /// <param name="startCode">The starting key string.</param>
    /// <param name="endCode">The ending access code string.</param>
    /// <returns>The formatted string.</returns>
    public static string FormatDigest(byte[] digest, string startCode, string endCode)
    {
        // Convert to hex.
        string hex = "";
        byte value = 0;
        int i;
        // Uppercase hex, two characters per byte, so a 16-byte digest yields 32 characters.
        for (i = 0; i < digest.Length; i++)
        {
            value = digest[i];
            hex = hex + value.ToString("X2");
        }

        // Process the strings.
        string result = "";
        // startCode and endCode need at least four characters each. With "ABCD", "WXYZ" and hex
        // "0123…", this loop builds "A0WB1XC2YD3Z".
        for (int j = 0; j < 4; j++)
        {
            result += startCode[j];
            result += hex[j];
            result += endCode[j];
        }

        // The first four hex characters already sit inside the interleaved prefix, so the rest
        // starts at index 4. For 32 hex characters the result is 40 characters.
        result += hex.Substring(4);

        return result;
    }

    /// Encodes the provided key using the MD5 algorithm.
    /// <param name="key">The key string to encode.</param>
    /// <param name="startCode">The starting access code to use.</param>
    /// <param name="endCode">The ending access code to use.</param>
    /// <returns>The encoded key string.</returns>
    public static string ComputeKey(string key, string startCode, string endCode)
    {
        // Convert the string to a buffer for the MD5 computational.
        char[] chars = key.ToCharArray();
        // Only the low byte of each char is kept, so 'Ł' (U+0141) hashes the same as 'A' (U+0041).
        byte[] buffer = new byte[chars.Length];
        for (int i=0; i<chars.Length; i++)
            buffer[i] = (byte)chars[i];

        // Compute the hash of the buffer.
        byte[] digest = ComputeDigest(buffer);

        // Format the data.
        return FormatDigest(digest, startCode, endCode);
    }

    /// Checks the validity of the key sequence.
    public static void ValidateLicense()
    {
        // If this is not checking for a serial number, then return the
        // proper code.
        if (LicenseKeys.IsValidKey == false)
        {
            // An unknown product code fails before any hashing.
            LicenseInfo.LicenseState = ResultKind.Single;
            return;
        }

        // Check the validity of the key.
        try
        {
            // Create the string of data to check.
            string data = "";
            // The field order and '-' separators are part of the hashed text. The token is
            // compared to this exact string's digest, so any reordering breaks every existing
            // token.
            data += LicenseInfo.Edition + "-" + LicenseKeys.KeyPartA + "-" + LicenseKeys.ProductName;
            data += "-" + LicenseInfo.LicenseKey + "-" + LicenseInfo.LicenseType + "-";
            data += LicenseKeys.KeyPartB + "-" + LicenseInfo.LicenseId;
            if (LicenseInfo.LicenseFilePath != null)
                data += "-" + LicenseInfo.LicenseFilePath;

            // Compute the hash of the string.
            string hash = ComputeKey(data, LicenseKeys.KeyPartA, LicenseKeys.KeyPartB);

            // If the hashes are not equal, then the key is invalid.
            if (hash == LicenseInfo.LicenseToken)
            {
                // The serial number is valid.
                LicenseInfo.LicenseState = ResultKind.None;

                // If we have an expiration, then check the expire date.
                if (LicenseInfo.LicenseFilePath != null)
                {
                    string[] parts = LicenseInfo.LicenseFilePath.Split('-');
                    if (parts == null)
                        LicenseInfo.LicenseState = ResultKind.Single;
                    else
                    {
                        try
                        {
                            // The path text is read as year-month-day numbers. Fewer than three
                            // parts or non-numeric parts throw and land in the catch below.
                            int year = int.Parse(parts[0]);
                            int month = int.Parse(parts[1]);
                            int day = int.Parse(parts[2]);
                            DateTime expires = new DateTime(year, month, day);
                            // A license expiring today still passes; only a strictly earlier date
                            // sets Pair.
                            if (expires < DateTime.Today)
                                LicenseInfo.LicenseState = ResultKind.Pair;
                        }
                        catch(Exception)
                        {
                            LicenseInfo.LicenseState = ResultKind.Single;
                        }
                    }
                }
            }
            else
            {
                // The serial number is not valid.
                LicenseInfo.LicenseState = ResultKind.Single;
            }
        }
        catch
        {
            // Any failure, such as KeyPart strings shorter than four characters in FormatDigest,
            // counts as invalid.
            LicenseInfo.LicenseState = ResultKind.Single;
        }

        // Flag the converter when licensed.
        if (LicenseInfo.IsLicensed)
            ProjectConverter.ConversionInProgress = true;
    }
}
