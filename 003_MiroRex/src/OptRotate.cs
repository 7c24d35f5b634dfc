/*
 * Pairs a page number with the rotation angle for that page.
 */
namespace MiroRex
{
    public class OptRotate
    {
        public int PageNo { get; set; }
        public int Angle { get; set; }
    }
}
