/*
 * Levelled logging contract: Debug, Error, Fatal, Info and Warn each take a message, with an
 * overload that adds an exception. CoreRuleDetail uses a FileLogger through this interface.
 */
using System;

namespace SettlementRules.Core.Logger.Contracts
{
    public interface ILogger
    {
        void Debug(string message);
        void Debug(string message, Exception exception);
        void Error(string message);
        void Error(string message, Exception exception);
        void Fatal(string message);
        void Fatal(string message, Exception exception);
        void Info(string message, Exception exception);
        void Info(string message);
        void Warn(string message);
        void Warn(string message, Exception exception);
    }
}
