/*
 * Payment order fields: order id, Razorpay key, amount as a double, currency, and the payer's
 * name, email, contact number, address and description.
 */
namespace FenreVel.Model
{
    public class OrderModel
    {
        public string orderId { get; set; }
        public string razorpayKey { get; set; }
        public double amount { get; set; }
        public string currency { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string contactNumber { get; set; }
        public string address { get; set; }
        public string description { get; set; }

    }
}
