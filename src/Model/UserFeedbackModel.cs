/*
 * One feedback entry linking a user to a star count and free-text comments; this class enforces no
 * range on StarCount.
 */
using System;

namespace FenreVel.Model
{
    public class UserFeedbackModel
    {

        public int FeedbackId { get; set; }
        public Guid UserId { get; set; }
        public int StarCount { get; set; }
        public string UserComments { get; set; }
     
    }
}
