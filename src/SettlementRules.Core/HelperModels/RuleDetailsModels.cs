/*
 * Read model for a settlement rule that flattens into one object its source account, settlement
 * mode and time, the two client records it points to, the share type, the deduction and the client
 * credentials, plus a paged wrapper that lists such rules.
 */
using SettlementRules.Core.Enums;
using System;
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class RuleDetailsModel
    {
        public long ID { get; set; }
        public string RuleName { get; set; }
        public string RuleCode { get; set; }
        public string Description { get; set; }
        public string SourceAccountName { get; set; }
        public string SourceAccountNumber { get; set; }
        public long SourceAccountId { get; set; }
        public SettlementMode SettlementMode { get; set; }
        /// <summary>
        /// Settlement time appears twice, as the stored id here and as display text in
        /// SettlementTime.
        /// </summary>
        public int SettlementTimeId { get; set; }
        public string SettlementTime { get; set; }
        public string BankCode { get; set; }
        public int SettlementEngineClientId { get; set; }
        public int Bank3DClientId { get; set; }
        public string SettlementEngineClientCode { get; set; }
        public string SettlementEngineClientName { get; set; }
        public string Bank3DClientName { get; set; }
        public int ShareTypeId { get; set; }
        public SettlementShareType SettlementShareType { get; set; }
        public decimal Deduction { get; set; }
        /// <summary>
        /// Unlike the other read models here, the creation date is a DateTime rather than
        /// preformatted text.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public string PaymentType { get; set; }
        public long ClientId { get; set; }
        public long CorporateId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class RuleDetailsVM
    {
        public long DataSize { get; set; }
        public long PageSize { get; set; }
        public IEnumerable<RuleDetailsModel> rules { get; set; }
    }

}
