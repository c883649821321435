/*
 * Registration result made of two public fields, a nullable user id and an order, both null unless
 * set.
 */
using System;

namespace FenreVel.Model
{
    public class RegisterReturnModel
    {
        public Guid? userID;
        public OrderModel orderDetail;
    }
}
