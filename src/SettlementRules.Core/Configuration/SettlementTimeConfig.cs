/*
 * Maps one SettlementTimeConfig XML element, whose attributes give an active flag, an id, a
 * settlement time and a cron expression. The time and the cron expression stay strings, and
 * XmlSerializer reads IsActive as an XML boolean: true, false, 1 or 0.
 */
using System.Xml.Serialization;

namespace SettlementRules.Core.Configuration
{
    [XmlRoot(ElementName = "SettlementTimeConfig")]
    public class SettlementTimeConfig
    {
        [XmlAttribute(AttributeName = "IsActive")]
        public bool IsActive { get; set; }
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "SettlementTime")]
        public string SettlementTime { get; set; }

        [XmlAttribute(AttributeName = "CronExpression")]
        public string CronExpression { get; set; }

    }
}
