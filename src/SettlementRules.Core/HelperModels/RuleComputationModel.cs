/*
 * One rule party joined with its participant's name, code and account, carrying the percentage and
 * flat shares and the presettled and active flags for that party.
 */
namespace SettlementRules.Core.HelperModels
{
    public class RuleComputationModel
    {
        public decimal PercentageShare { get; set; }

        public decimal FlatShare { get; set; }

        public bool IsPresettled { get; set; }

        public bool IsActive { get; set; }

        public string Name { get; set; }

        public string AccountName { get; set; }

        public string AccountNumber { get; set; }

        public string Code { get; set; }

        public long ParticipantId { get; set; }

        public long RulePartyId { get; set; }

    }
}
