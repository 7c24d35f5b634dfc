/*
 * Holds a rectangle's left, right, top and bottom edges for ConvertAnchor.
 */
using System;

namespace Pdf2XlsxConverter
{
    public class GALBEVANAnchor
    {
        public Double X1 { get; set; }
        public Double X2 { get; set; }
        public Double Y1 { get; set; }
        public Double Y2 { get; set; }

        public GALBEVANAnchor() { }
    }
}
