/*
 * Reply envelope with an error flag, an error code and text, and an untyped payload object.
 */
namespace SettlementRules.Core.HelperModels
{
    public class APIResponse
    {
        public bool Error { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public object ResponseObject { get; set; }
    }
}
