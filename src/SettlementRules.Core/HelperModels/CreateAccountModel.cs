/*
 * Input for registering a bank account, with a name, a number and a bank id, each marked Required.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class CreateAccountModel
    {
        [Required]
        public string AccountName { get; set; }

        [Required]
        public string AccountNumber { get; set; }

        [Required]
        public int BankId { get; set; }
    }
}
