using System.Runtime.InteropServices;

namespace MiroRex
{
    internal class AHPDFXXMLApi
    {
        /// <summary>
        /// Strings are marshalled as ANSI, so characters outside the system code page cannot pass
        /// through unchanged. Pdf2GalbeVanXmlsx treats a return of 0 as success.
        /// </summary>
        [DllImport("TblAHPDFXXML11.dll", EntryPoint = "execute")]
        public static extern int Convert([MarshalAs(UnmanagedType.LPStr)] string inputPath, [MarshalAs(UnmanagedType.LPStr)] string tempFolder,
            [MarshalAs(UnmanagedType.LPStr)] string prefix, int option, [MarshalAs(UnmanagedType.LPStr)] string password,
            [MarshalAs(UnmanagedType.Bool)] bool isChangeWhiteCharColor, int red, int green, int blue, 
            [MarshalAs(UnmanagedType.Bool)] bool isSetMinVlineLength, double minVlineLength,
            [MarshalAs(UnmanagedType.Bool)] bool isSetMinHlineLength, double minHlineLength,
            int fromPage, int toPage);

    }
}
