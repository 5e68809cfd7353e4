using System;
using System.Collections;

/// Used to store serial number codes valid for this instance of Delphi2CS.
internal class LicenseKeys
{
    /// Modifiers for the hash.
    public static string KeyPartA = "", KeyPartB = "";

    /// Assembly check.
    public static readonly string ProductName= "Delphi2CS";

    /// Used to store product codes to check against.
    private static ArrayList productCodes= null;

    /// Returns a boolean that indicates whether or not the serial
    /// number has been entered correctly.
    public static bool IsEnabled
    {
        get
        {
            return LicenseInfo.IsLicensed;
        }
    }

    /// Initializes the data stores.
    public static void ParseKey()
    {
        // Local variables.
        if (LicenseInfo.IsRegistered == false)
            return;

        string token = LicenseInfo.LicenseToken;
        KeyPartA = "";
        KeyPartB = "";
        int index = 0;
        // Characters are taken in threes: positions 0,3,6,9 form KeyPartA, 2,5,8,11 form KeyPartB,
        // and 1,4,7,10 are skipped. This matches the layout FormatDigest builds. The token needs
        // at least 12 characters or indexing throws.
        for (int i = 0; i < 4; i++)
        {
            KeyPartA += token[index]; index++; index++;
            KeyPartB += token[index]; index++;
        }

        // ValidateLicense reads KeyPartA and KeyPartB, so it must run after they are filled.
        Md5Hasher.ValidateLicense();
    }

    /// Checks that the product code is one that can be validated with the
    /// serial number.
    public static bool IsValidKey
    {
        get
        {
            // KeyPartB must equal one of the codes added in the static constructor, compared
            // case-sensitively.
            return productCodes != null && productCodes.Contains(KeyPartB);
        }
    }

    static LicenseKeys()
    {
        productCodes = new ArrayList();
        productCodes.Add("FD72");
        productCodes.Add("FD25");
    }
}
