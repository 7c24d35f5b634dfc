/*
 * Holds a page number with Top, Left, Bottom and Right values for trimming.
 */
namespace MiroRex
{
    public class OptTrimming
    {
        public int PageNo { get; set; }
        public float Top { get; set; }
        public float Left { get; set; }
        public float Bottom { get; set; }
        public float Right { get; set; }
    }
}
