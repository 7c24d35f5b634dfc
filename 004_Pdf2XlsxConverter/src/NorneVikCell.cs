/*
 * Holds a cell range's start and end row and column, all zero after construction.
 */
namespace Pdf2XlsxConverter
{
    public class NorneVikCell
    {
        public int StartRow { get; set; }
        public int StartColumn { get; set; }
        public int EndRow { get; set; }
        public int EndColumn { get; set; }

        public NorneVikCell()
        {
            StartRow = 0;
            StartColumn = 0;
            EndRow = 0;
            EndColumn = 0;
        }
    }
}
