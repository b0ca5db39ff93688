/*
 * Formats an assembly name's public key token as lowercase hex, two digits per byte, so bytes 0x0A
 * and 0xFF give "0aff"; an empty token gives an empty string.
 */
using System.Linq;
using System.Reflection;
using System.Text;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Runtime
{
    static class Extensions
    {
        public static string GetPublicKeyTokenString(this AssemblyName assemblyName)
        {
            var loadedToken = assemblyName.GetPublicKeyToken().Aggregate(
                new StringBuilder(),
                (tokenBuilber, keyByte) => tokenBuilber.AppendFormat("{0:x2}", keyByte),
                tokenBuilber => tokenBuilber.ToString());

            return loadedToken;
        }
    }
}
