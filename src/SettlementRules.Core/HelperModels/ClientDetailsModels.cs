/*
 * Client record with a code and a secret key, plus a paged wrapper whose DataSize and PageSize
 * counts travel with the list of clients.
 */
using System.Collections.Generic;

namespace SettlementRules.Core.HelperModels
{
    public class ClientDetailsModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ClientCode { get; set; }
        public string SecretKey { get; set; }
        public string DateCreated { get; set; }
    }

    public class ClientDetailsVM
    {
        public long DataSize { get; set; }
        public long PageSize { get; set; }
        public IEnumerable<ClientDetailsModel> clients { get; set; }
    }
}
