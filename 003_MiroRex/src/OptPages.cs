/*
 * Holds one page number picked for conversion, one entry per page.
 */
namespace MiroRex
{
    public class OptPages
    {
        public int PageNo { get; set; }
    }
}
