/*
 * Maps a settlement listing in snake_case names. SettlementResponseModel holds an entity label, a
 * count and an array of SettlementModel items. Each item carries integer amount, fee and tax
 * values, hold and settled flags, and timestamps as nullable doubles that stay null when absent.
 * The count is its own field and is not computed from the length of items.
 */
using System;

namespace FenreVel.Model
{
    public class SettlementModel
    {
        public string entity_id { get; set; }
        public string type { get; set; }
        public int debit { get; set; }
        public int credit { get; set; }
        public int amount { get; set; }
        public string currency { get; set; }
        public int fee { get; set; }
        public int tax { get; set; }
        public bool on_hold { get; set; }
        public bool settled { get; set; }
        public Double? created_at { get; set; }
        public Double? settled_at { get; set; }
        public string settlement_id { get; set; }
        public Double? posted_at { get; set; }
        public string credit_type { get; set; }
        public string description { get; set; }
        public string notes { get; set; }
        public string payment_id { get; set; }
        public string settlement_utr { get; set; }
        public string order_id { get; set; }
        public string order_receipt { get; set; }
        public string method { get; set; }
        public string card_network { get; set; }
        public string card_issuer { get; set; }
        public string card_type { get; set; }
        public string dispute_id { get; set; }
    }
    
    public class SettlementResponseModel
    {
        public string entity { get; set; }
        public int count { get; set; }
        public SettlementModel[] items { get; set; }
    }
}
