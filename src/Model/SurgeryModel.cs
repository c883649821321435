/*
 * Describes one surgery by name, a free-text other type and a date held as an unparsed string.
 */
using System;

namespace FenreVel.Model
{
    public class SurgeryModel
    {
        public String SurgeryName { get; set; }
        public String OtherType { get; set; }
        public String SurgeryDate { get; set; }
    }
}
