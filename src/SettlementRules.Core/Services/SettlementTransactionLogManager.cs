/*
 * Reads over per-party settlement transaction logs, for batch lookups and the payment report.
 * GetCriteria builds one filtered criteria from the report search parameters. GetReport and
 * GetAggregate each build a fresh criteria from the same parameters, so a page and its total count
 * apply identical filters. Both return futures, so on one session enumerating either runs both in
 * one round trip.
 */
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Models;
using SettlementRules.Core.Repositories;
using SettlementRules.Core.Services.Contracts;
using SettlementRules.Core.SessionManagement.Contracts;
using System.Collections.Generic;

namespace SettlementRules.Core.Services
{
    public class SettlementTransactionLogManager : Repository<SettlementTransactionLog>, ISettlementTransactionLogManager<SettlementTransactionLog>
    {
        private readonly ITransactionManager _transactionManager;

        public SettlementTransactionLogManager(ITransactionManager transactionManager) : base(transactionManager)
        {
            _transactionManager = transactionManager;
        }

        /// <summary>
        /// Runs at once and returns every log of the batch; an unknown batch gives an empty list.
        /// </summary>
        public IEnumerable<SettlementTransactionLog> GetTransactionLogs(string batchReference)
        {
            return _transactionManager.Session.QueryOver<SettlementTransactionLog>().Where(x => x.BatchRef == batchReference)
                .List();
        }

        /// <summary>
        /// Overloads the inherited parameterless GetCriteria and adds the alias TransactionLog,
        /// which the property paths below use.
        /// </summary>
        public ICriteria GetCriteria(PaymentReportSearchParams searchParams)
        {
            // The date filter always applies and reads FromRange and EndRange through Value, so
            // both must be set or Value throws; Between includes both ends.
            var criteria = _transactionManager.GetSession().CreateCriteria<SettlementTransactionLog>("TransactionLog")
                 .Add(Restrictions.Between("CreatedAtUtc", searchParams.FromRange.Value, searchParams.EndRange.Value));

            // A client id of 0 means no client filter.
            if (searchParams.SettlementEngineClientId != 0)
            {
                criteria.Add(Restrictions.Eq("TransactionLog.Client.Id", searchParams.SettlementEngineClientId));
            }

            // A null or empty rule code means any rule.
            if (!string.IsNullOrEmpty(searchParams.RuleCode))
            {
                criteria.Add(Restrictions.Eq("TransactionLog.RuleCode", searchParams.RuleCode));
            }

            // PaymentStatus.NONE means any status. Other values are compared by their int value.
            if (searchParams.SelectedPaymentStatus != Enums.PaymentStatus.NONE)
            {
                criteria.Add(Restrictions.Eq("TransactionLog.PaymentStatusId", (int)searchParams.SelectedPaymentStatus));
            }

            return criteria;
        }

        public IEnumerable<SettlementTransactionLog> GetReport(PaymentReportSearchParams searchParams)
        {
            var criteria = GetCriteria(searchParams);
            // With DontPageData set, every matching row is returned; otherwise Skip and Take pick
            // the page.
            if (!searchParams.DontPageData)
            {
                criteria.SetFirstResult(searchParams.Skip).SetMaxResults(searchParams.Take);
            }

            // Ordering by Id fixes each row's position, e.g. Skip 50 and Take 25 return the 51st
            // to 75th matching rows by ascending Id.
            return criteria
                .AddOrder(Order.Asc("Id"))
                .Future<SettlementTransactionLog>();
        }

        /// <summary>
        /// Counts the rows that pass the same filters, ignoring Skip and Take, so it gives the
        /// total for paging; RowCount is filled through the projection alias.
        /// </summary>
        public IEnumerable<RecordStats> GetAggregate(PaymentReportSearchParams searchParams)
        {
            var criteria = GetCriteria(searchParams);
            return criteria.SetProjection(
                Projections.ProjectionList().Add(Projections.Count("Id"), "RowCount"))
                .SetResultTransformer(Transformers.AliasToBean<RecordStats>()).Future<RecordStats>();
        }
    }
}
