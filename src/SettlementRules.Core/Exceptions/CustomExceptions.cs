/*
 * Custom exception types for the settlement rules code, each a direct subclass of Exception with
 * no extra fields or logic. Every class offers the same two constructors: one takes a message, the
 * other takes a message plus the exception that caused it, and both pass their arguments straight
 * to the base class. There is no shared base type other than Exception, so catching these as a
 * group means catching Exception itself or naming each type.
 */
using System;

namespace SettlementRules.Core.Exceptions
{
    /// <summary>
    /// The type carries no amount or limit, so any figures a handler should see must be written
    /// into the message text.
    /// </summary>
    public class ComputedAmountCannotLessThanZero : Exception
    {
        public ComputedAmountCannotLessThanZero(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception becomes InnerException, so the original cause and its stack trace
        /// stay reachable after wrapping.
        /// </summary>
        public ComputedAmountCannotLessThanZero(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Like the other classes here, it holds no state of its own, so callers can tell cases apart
    /// only by the type and the message.
    /// </summary>
    public class ComputedAmountNotEqualSplitAmount : Exception
    {
        public ComputedAmountNotEqualSplitAmount(string message) : base(message)
        {
        }

        public ComputedAmountNotEqualSplitAmount(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Carries no identifier, so any name or id meant for the reader must go into the message
    /// string.
    /// </summary>
    public class ParticipantAlreadyExistException : Exception
    {
        public ParticipantAlreadyExistException(string message) : base(message)
        {
        }

        public ParticipantAlreadyExistException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class InvalidPercentageConfigurationException : Exception
    {
        public InvalidPercentageConfigurationException(string message) : base(message)
        {
        }

        public InvalidPercentageConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class InvalidRuleParticipantFeeConfigurationException : Exception
    {
        public InvalidRuleParticipantFeeConfigurationException(string message) : base(message)
        {
        }

        public InvalidRuleParticipantFeeConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Takes only a message, with no separate argument name, unlike ArgumentNullException, which
    /// exposes a ParamName property.
    /// </summary>
    public class ModelIsNullException : Exception
    {
        public ModelIsNullException(string message) : base(message)
        {
        }

        public ModelIsNullException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class RuleDetailsAlreadyExistException : Exception
    {
        public RuleDetailsAlreadyExistException(string message) : base(message)
        {
        }

        public RuleDetailsAlreadyExistException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
    
    public class AccountDetailsAlreadyExistException : Exception
    {
        public AccountDetailsAlreadyExistException(string message) : base(message)
        {
        }

        public AccountDetailsAlreadyExistException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ClientDetailsAlreadyExistException : Exception
    {
        public ClientDetailsAlreadyExistException(string message) : base(message)
        {
        }

        public ClientDetailsAlreadyExistException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class RulePartiesAlreadyExistException : Exception
    {
        public RulePartiesAlreadyExistException(string message) : base(message)
        {
        }

        public RulePartiesAlreadyExistException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Not derived from KeyNotFoundException or any other framework exception, so handlers for
    /// those types will not catch it.
    /// </summary>
    public class NoRecordFoundException : Exception
    {
        public NoRecordFoundException(string message) : base(message)
        {
        }

        public NoRecordFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class AccountException : Exception
    {
        public AccountException(string message) : base(message)
        {
        }

        public AccountException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The message is the only detail a handler receives, although Exception.Data can still carry
    /// extra values if a caller adds them.
    /// </summary>
    public class ClientDetailsMismatchException : Exception
    {
        public ClientDetailsMismatchException(string message) : base(message)
        {
        }

        public ClientDetailsMismatchException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
