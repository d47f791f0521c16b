/*
 * Turns byte arrays into uppercase hexadecimal text and back for Encryption; text that is not
 * valid hex makes Convert.FromHexString throw.
 */
using System;

namespace Melvelin.Security.Cryptography;

internal partial class Encryption
{

    private static string ArrayToHex(byte[] array)
    {
        return Convert.ToHexString(array);
    }

    private static byte[] HexToArray(string hex)
    {
        return Convert.FromHexString(hex);
    }

}
