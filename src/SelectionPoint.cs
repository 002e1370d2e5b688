/*
 * Holds a Start and End position plus a Text string; the one-argument constructor sets End to -1
 * when only a start is given.
 */
namespace Rendator
{
    public class SelectionPoint
    {
        public SelectionPoint(int start, int end)
        {
            Start = start;
            End = end;
        }

        public SelectionPoint(int start) 
        {
            Start = start;
            End = -1;
        }

        public int Start { get; set; }

        public int End { get; set; }

        public string Text { get; set; }
    }
}
