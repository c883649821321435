/*
 * Carries a subscription code with creator and educator ids, all held as unparsed strings.
 */
using System;

namespace FenreVel.Model
{
    public class SubscriptionModel
    {

        public String subsCode { get; set; }

        public String createdby { get; set; }
        public String educatorId { get; set; }
    }
}
