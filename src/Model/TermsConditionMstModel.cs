/*
 * One terms-and-conditions entry with an integer id, version text, and nullable creation and
 * modification times.
 */
using System;


namespace FenreVel.Model
{
    public class TermsConditionMstModel
    {
        public int Id { get; set; }
        public string Version { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
