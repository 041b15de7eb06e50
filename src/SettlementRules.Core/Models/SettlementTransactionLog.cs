/*
 * Stored outcome of one payment to one rule party within a batch: references, status code and
 * description, amount, provider payment id and a link to the parent SettlementLog.
 * SettlementTransactionLogManager filters these by batch, date range, client, rule code and
 * payment status.
 */
namespace SettlementRules.Core.Models
{
    public class SettlementTransactionLog: BaseModel
    {
        public virtual long Id { get; set; }
        public virtual Client Client { get; set; }
        public virtual string BatchRef { get; set; }
        public virtual string ItemRef { get; set; }
        public virtual string MerchantRef { get; set; }
        public virtual string RuleCode { get; set; }
        public virtual string StatusCode { get; set; }
        public virtual string StatusDescription { get; set; }
        public virtual RuleParties RuleParties { get; set; }
        public virtual long Bank3DPaymentId { get; set; }
        public virtual int PaymentStatusId { get; set; }
        public virtual decimal SettlementAmount { get; set; }
        public virtual bool IsPresettled { get; set; }
        public virtual SettlementLog SettlementLogs { get; set; }
        /// <summary>
        /// Casts PaymentStatusId to the enum; the report filter compares this same stored id with
        /// the selected PaymentStatus cast to int.
        /// </summary>
        public Enums.PaymentStatus GetPaymentStatus ()
        {
            return (Enums.PaymentStatus)PaymentStatusId;
        }
    }
}
