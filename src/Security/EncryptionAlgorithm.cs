/*
 * Enumerates symmetric cipher choices, with values numbered upward from one.
 */
using System.Security.Cryptography;

namespace Velveria.Framework.Security
{
    public enum EncryptionAlgorithm
    {
        Des = 1,
        Rc2,
        Rijndael,
        TripleDes
    }
}
