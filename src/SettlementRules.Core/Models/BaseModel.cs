/*
 * Base for the persisted models, giving each a UTC creation time and update time that fill
 * themselves with the current time when read while unset.
 */
using System;

namespace SettlementRules.Core.Models
{
    public class BaseModel
    {
        private DateTime _createdUtc;
        private DateTime? _updatedAtUtc;

        public virtual DateTime CreatedAtUtc
        {
            get
            {
                if (_createdUtc == DateTime.MinValue)
                {
                    _createdUtc = DateTime.UtcNow;
                }
                return _createdUtc;
            }
            set
            {
                // The setter only takes effect while the field is still DateTime.MinValue, so once
                // the time has been read or set, a later set is silently ignored.
                if (_createdUtc == DateTime.MinValue)
                {
                    _createdUtc = value;
                }
            }
        }

        public virtual DateTime? UpdatedAtUtc
        {
            get
            {
                // An unset update time reads as now and is then kept, so the first read stamps it;
                // setting null clears it until the next read.
                if (!_updatedAtUtc.HasValue)
                {
                    _updatedAtUtc = DateTime.UtcNow;
                }
                return _updatedAtUtc;
            }
            set
            {
                _updatedAtUtc = value;
            }
        }
    }
}
