/*
 * ASP.NET Core Identity user extended with first and last names.
 */
using Microsoft.AspNetCore.Identity;

namespace SettlementRules.Core.Models
{
    public class UserDetails : IdentityUser
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
    }
}
