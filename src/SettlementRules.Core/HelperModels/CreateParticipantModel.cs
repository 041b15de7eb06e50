/*
 * Input for creating a participant linked to an account detail id, with Description the only
 * optional field.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class CreateParticipantModel
    {
        [Required]
        public string Name { get; set; }

        public string Description { get; set; }

        [Required]
        public int AccountDetailId { get; set; }
    }
}
