/*
 * Report export formats, with Excel as 1 and PDF as 2.
 */
using System.ComponentModel;

namespace SettlementRules.Core.Enums
{
    public enum ExportType
    {
        [Description("Excel")]
        Excel = 1,
        [Description("PDF")]
        PDF = 2
    }
}
