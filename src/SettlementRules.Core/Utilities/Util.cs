using SettlementRules.Core.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace SettlementRules.Core.Utilities
{
    /// <summary>
    /// Client credentials and the settlement times of the SettlementTimeCollection config section.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Up to three letters of the name, upper-cased, followed by eight random digits.
        /// </summary>
        public static string GenerateClientCode(string name)
        {
            var letters = new string(name.Where(char.IsLetter).Take(3).ToArray()).ToUpperInvariant();
            return letters + RandomNumberGenerator.GetInt32(0, 100000000).ToString("D8");
        }

        public static string GenerateClientSecretKey()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
        }

        /// <summary>
        /// HMAC-SHA256 of the client code keyed with the secret key, as lower-case hex.
        /// </summary>
        public static string ComputeHash(string code, string secret)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(code))).ToLowerInvariant();
            }
        }

        /// <summary>
        /// The active settlement times of the config section.
        /// </summary>
        public static IEnumerable<SettlementTimeConfig> GetSettlementTimes()
        {
            var xml = (string)ConfigurationManager.GetSection("SettlementTimeCollection");
            var collection = (SettlementTimeCollection)new XmlSerializer(typeof(SettlementTimeCollection)).Deserialize(new StringReader(xml));
            return collection.SettlementTimeConfig.Where(x => x.IsActive);
        }

        public static string GetSettlementTime(string id)
        {
            return GetSettlementTimes().FirstOrDefault(x => x.Id == id)?.SettlementTime;
        }

        public static string GetCronExpression(string id)
        {
            return GetSettlementTimes().FirstOrDefault(x => x.Id == id)?.CronExpression;
        }
    }
}
