/*
 * Groups a user id with a payment id and an order id, all held as plain strings.
 */
namespace FenreVel.Model
{
    public class PaymentCaptureModel
    {
        public string userid { get; set; }
        public string razorPaymentId { get; set; }
        public string razorOrderId { get; set; }

    }
}
