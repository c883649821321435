// Stand-in for the Razorpay payment gateway client: a billing service that cannot be reached here.
// It is not the gateway's API, only the calls AuthService makes. Orders get fresh ids and are kept
// in memory; every payment is answered unpaid (not captured), unless a test itself has called
// MarkPaid for it; settlement lines are listed only for payments it captured.
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Razorpay.Api
{
    public class RazorpayClient
    {
        private static readonly ConcurrentDictionary<string, double> Orders = new ConcurrentDictionary<string, double>();
        private static readonly ConcurrentDictionary<string, string> PaidPayments = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> CapturedPayments = new ConcurrentDictionary<string, string>();

        public RazorpayClient(string keyId, string keySecret)
        {
        }

        /// <summary>
        /// Creates an order for the amount and returns its id.
        /// </summary>
        public string CreateOrder(double amount, string currency, string receipt)
        {
            string orderId = "order_" + Guid.NewGuid().ToString("N").Substring(0, 14);
            Orders[orderId] = amount;
            return orderId;
        }

        /// <summary>
        /// Returns "captured" for a payment paid against that order, otherwise "failed".
        /// </summary>
        public string CapturePayment(string paymentId, string orderId)
        {
            if (Orders.ContainsKey(orderId) && PaidPayments.TryGetValue(paymentId, out string paidOrderId) && paidOrderId == orderId)
            {
                CapturedPayments[paymentId] = orderId;
                return "captured";
            }
            return "failed";
        }

        /// <summary>
        /// The settlement lines of the captured payments, as a JSON collection.
        /// </summary>
        public string FetchSettlements()
        {
            var items = CapturedPayments.Select(p => new
            {
                entity_id = "setl_" + p.Key,
                type = "payment",
                amount = (int)Orders[p.Value],
                currency = "INR",
                settled = true,
                on_hold = false,
                settled_at = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                settlement_id = "setl_" + p.Value,
                settlement_utr = "UTR" + p.Key,
                payment_id = p.Key,
                order_id = p.Value,
                method = "card",
                card_type = "debit"
            }).ToList();
            return JsonConvert.SerializeObject(new { entity = "collection", count = items.Count, items });
        }

        /// <summary>
        /// For tests only: records that the customer paid this order with this payment.
        /// </summary>
        public static void MarkPaid(string paymentId, string orderId)
        {
            PaidPayments[paymentId] = orderId;
        }
    }
}
