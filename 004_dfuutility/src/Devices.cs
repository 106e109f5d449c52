/*
 * Mutable value type holding three public integer fields, copied on assignment.
 */
using dfu_utility.Resources;

namespace dfu_utility
{
    public struct Devices
    {
        public int holtek;
        public int midgar;
        public int realtek;
    }
}
