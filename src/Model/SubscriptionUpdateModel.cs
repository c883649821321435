/*
 * Identifies one subscription by id, with a State code and a nullable educator id.
 */
using System;

namespace FenreVel.Model
{
    public class SubscriptionUpdateModel
    {
        public Guid SubscriptionId { get; set; }
        public Guid? EducatorId { get; set; }
        public int State { get; set; }
    }
}
