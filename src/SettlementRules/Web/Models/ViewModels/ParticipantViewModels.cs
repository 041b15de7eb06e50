/*
 * Form input for a new participant, which names its account by AccountId, and the account entries
 * offered for that choice.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Web.Models.ViewModels
{
    public class CreateParticipantViewModel
    {
        [Required]
        public string Name { get; set; }
        public string Description { get; set; }
        [Required]
        public int AccountId { get; set; }
    }

    /// <summary>
    /// One entry of the account dropdown.
    /// </summary>
    public class AccountViewModel
    {
        public long Id { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string BankName { get; set; }
    }
}
