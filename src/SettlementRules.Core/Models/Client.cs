/*
 * Persisted caller of the settlement engine, identified by Id and Code and carrying a secret key.
 */
namespace SettlementRules.Core.Models
{
    public class Client : BaseModel
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Code { get; set; }
        public virtual string SecretKey { get; set; }
    }
}
