/*
 * Form input for a new client; Name must be non-blank.
 */
using System.ComponentModel.DataAnnotations;

namespace SettlementRules.Web.Models.ViewModels
{
    public class CreateClientViewModel
    {
        [Required]
        public string Name { get; set; }
    }
}
