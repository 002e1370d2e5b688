/*
 * Plain holder for a Start and End position of type short and a Mask string.
 */
namespace Rendator
{
    public class MaskRules
    {
        public short Start { get; set; }
        public short End { get; set; }
        public string Mask { get; set; }
    }
}
