/*
 * Read model for one bank account record, plus a paged wrapper that pairs a list of these records
 * with DataSize and PageSize counts.
 */
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class AccountDetailsModel
    {
        public long ID { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public int BankId { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// The creation date is held as preformatted text, not as a DateTime.
        /// </summary>
        public string DateCreated { get; set; }
    }

    public class AccountDetailsVM
    {
        public long DataSize { get; set; }
        public long PageSize { get; set; }
        public IEnumerable<AccountDetailsModel> accounts { get; set; }
    }
}
