/*
 * Serves as the config section handler for the settlement-time section. Create does not parse the
 * section; it returns the section's outer XML as a string. The XmlRoot and XmlElement attributes
 * let XmlSerializer map that XML onto the list of SettlementTimeConfig entries.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;

namespace SettlementRules.Core.Configuration
{
    [XmlRoot(ElementName = "SettlementTimeCollection")]
    public class SettlementTimeCollection : IConfigurationSectionHandler
    {
        [XmlElement(ElementName = "SettlementTimeConfig")]
        public List<SettlementTimeConfig> SettlementTimeConfig { get; set; }


        public object Create(object parent, object configContext, XmlNode section)
        {
            return section.OuterXml;
        }
    }
}
