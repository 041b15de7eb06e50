using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Transform;
using SettlementRules.Core.HelperModels;
using SettlementRules.Core.Repositories.Contracts;
using SettlementRules.Core.SessionManagement.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SettlementRules.Core.Repositories
{
    /// <summary>
    /// Generic data access over the session supplied by the transaction manager.
    /// </summary>
    public class Repository<T> : IRepository<T> where T : class
    {
        private readonly ITransactionManager _transaction;

        public Repository(ITransactionManager transaction)
        {
            _transaction = transaction;
        }

        public T Get(long id)
        {
            return _transaction.GetSession().Get<T>(id);
        }

        /// <summary>
        /// Saves without its own transaction, so the write happens when the session flushes or an
        /// outer transaction commits.
        /// </summary>
        public void Add(T entity)
        {
            _transaction.GetSession().Save(entity);
        }

        public void Update(T entity)
        {
            // Each update runs in its own transaction and is committed at once.
            using (var o = _transaction.GetSession().BeginTransaction())
            {
                _transaction.GetSession().Update(entity);
                o.Commit();
            }
        }

        /// <summary>
        /// Every entity is updated in one transaction, so they commit together.
        /// </summary>
        public void Update(IEnumerable<T> entity)
        {
            using (var o = _transaction.GetSession().BeginTransaction())
            {
            
                foreach (var e in entity)
                {
                    _transaction.GetSession().Update(e);
                }
                o.Commit();
            }
        }

        /// <summary>
        /// Runs the query at once and returns a list.
        /// </summary>
        public IEnumerable<T> Get(Expression<Func<T, bool>> predicate)
        {
            return _transaction.GetSession().Query<T>().Where(predicate).ToList();
        }

        /// <summary>
        /// Saves every entity in one transaction. An empty sequence just commits an empty
        /// transaction.
        /// </summary>
        public void Add(IEnumerable<T> entity)
        {
            using (var o = _transaction.GetSession().BeginTransaction())
            {
                foreach (var e in entity)
                {
                    _transaction.GetSession().Save((e));
                }
                o.Commit();
            }
        }

        /// <summary>
        /// Counts every row into RecordStats.RowCount. Future defers the query so it can be sent
        /// in one round trip with other futures from the same session.
        /// </summary>
        public IEnumerable<RecordStats> GetAggregate()
        {
            return GetCriteria().SetProjection(
                Projections.ProjectionList()
                .Add(Projections.Count("Id"), "RowCount"))
                .SetResultTransformer(Transformers.AliasToBean<RecordStats>())
                .Future<RecordStats>();
        }

        /// <summary>
        /// Starting point for the Criteria queries of the managers. Callers add paging or projections
        /// on top.
        /// </summary>
        public ICriteria GetCriteria()
        {
            return _transaction.GetSession().CreateCriteria<T>();
        }
    }
}
