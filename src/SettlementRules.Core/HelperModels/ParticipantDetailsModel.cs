/*
 * Read model for a participant that shows its linked account's name and number, plus a paged
 * wrapper with DataSize and PageSize counts.
 */
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class ParticipantDetailsModel
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// This is a long here, while CreateParticipantModel takes the same id as an int.
        /// </summary>
        public long AccountDetailId { get; set; }
        public string DateCreated { get; set; }
    }

    public class ParticipantDetailsVM
    {
        public long DataSize { get; set; }
        public long PageSize { get; set; }
        public IEnumerable<ParticipantDetailsModel> participants { get; set; }
    }
}
