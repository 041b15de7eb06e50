/*
 * Input for creating a client, in which Name is required and Code is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Core.HelperModels
{
    public class CreateClientModel
    {
        [Required]
        public string Name { get; set; }

        public string Code { get; set; }
    }
}
