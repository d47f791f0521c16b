/*
 * Converts text to and from Base64 through UTF-16 bytes, and returns an empty string instead of
 * throwing when the input is null or not valid Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melvelin.Security.Cryptography;

internal abstract class General
{

    public static string ConvertToBase64(string value)
    {
        try
        {
            // Each character becomes two bytes, so "ab" gives 4 bytes and 8 Base64 characters.
            byte[] bvValue = Encoding.Unicode.GetBytes(value);

            return Convert.ToBase64String(bvValue);
        }
        catch (System.Exception exception)
        {
            return string.Empty;
        }
    }

    public static string ConvertFromBase64(string value)
    {
        try
        {
            byte[] bvValue = Convert.FromBase64String(value);

            return Encoding.Unicode.GetString(bvValue);
        }
        catch (System.Exception exception)
        {
            return string.Empty;
        }
    }

}
