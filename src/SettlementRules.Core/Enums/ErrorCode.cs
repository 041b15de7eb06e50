namespace SettlementRules.Core.Enums
{
    /// <summary>
    /// Position matters: EC000 is 0, so adding or reordering codes changes the stored and returned
    /// numbers.
    /// </summary>
    public enum ErrorCode
    {
        EC000,                  //Success                         
        EC001,                  //Transaction Already Performed
        EC002,                  //One Transaction value is one of bank/saving account, the other one should be saving number/bank code
        EC003,                  //Could not find the Rule with the supplied rule code
        EC004,                  //No active rule party for the selected rule
        EC005,                  //User system error
        EC006,                  //Reference number unavailable
        EC007,                  //Client invalid or not verified
        EC008,                  //Compute rule unsuccessful
    }
}
