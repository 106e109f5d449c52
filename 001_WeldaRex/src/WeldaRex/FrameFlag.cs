/*
 * Marks a frame's position in a fragmented sequence, with values 0 to 4.
 */
namespace WeldaRex
{
    public enum FrameFlag
    {
        single_frame = 0,
        first_fragment = 1,
        last_fragment = 2,
        middle_fragments = 3,
        none = 4,
    }
}
