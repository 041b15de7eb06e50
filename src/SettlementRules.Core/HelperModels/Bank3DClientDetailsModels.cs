/*
 * Record for a client entry with numeric client and corporate ids, a secret and a payment type,
 * plus a paged wrapper that lists such records.
 */
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class Bank3DClientModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long ClientId { get; set; }
        public string ClientSecret { get; set; }
        public long CorporateId { get; set; }
        public string PaymentType { get; set; }
        /// <summary>
        /// The creation date is kept as text, not as a DateTime.
        /// </summary>
        public string DateCreated { get; set; }
    }

    public class Bank3DClientDetailsVM
    {
        public long DataSize { get; set; }
        public long PageSize { get; set; }
        public IEnumerable<Bank3DClientModel> clients { get; set; }
    }
}
