/*
 * Generic NHibernate data access that the manager classes inherit. Each call fetches the session
 * from the injected ITransactionManager instead of holding one, so all work runs on whatever
 * session that manager supplies at the time. Single Update and the batch Add and Update open and
 * commit their own transaction. Single Add opens none, so when its insert reaches the database
 * depends on the session's flushing and any transaction already open. Queries return either a
 * materialised list or an NHibernate future.
 */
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
    public class Repository<T> : IRepository<T> where T : class
    {
        private readonly ITransactionManager _transactionManager;

        public Repository(ITransactionManager transactionManager)
        {
            _transactionManager = transactionManager;
        }

        /// <summary>
        /// ISession.Get returns null when no row has this id.
        /// </summary>
        public T Get(long id)
        {
            return _transactionManager.GetSession().Get<T>(id);
        }

        /// <summary>
        /// Save hands the entity to the session and assigns its identifier; no transaction is
        /// opened or committed here.
        /// </summary>
        public void Add(T entity)
        {
            _transactionManager.GetSession().Save(entity);
        }

        /// <summary>
        /// Attaches the detached entity and commits in a transaction of its own, so the change is
        /// written before the method returns.
        /// </summary>
        public void Update(T entity)
        {
            using (var transaction = _transactionManager.GetSession().BeginTransaction())
            {
                _transactionManager.GetSession().Update(entity);
                transaction.Commit();
            }
        }

        /// <summary>
        /// All entities are attached in one transaction and committed together; an exception during
        /// the loop disposes the transaction uncommitted, which rolls it back so none are written.
        /// </summary>
        public void Update(IEnumerable<T> entity)
        {
            using (var transaction = _transactionManager.GetSession().BeginTransaction())
            {
            
                foreach (var e in entity)
                {
                    _transactionManager.GetSession().Update(e);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// NHibernate LINQ must be able to translate the predicate to SQL; ToList runs the query
        /// immediately instead of on enumeration, and no match gives an empty list.
        /// </summary>
        public IEnumerable<T> Get(Expression<Func<T, bool>> predicate)
        {
            return _transactionManager.GetSession().Query<T>().Where(predicate).ToList();
        }

        /// <summary>
        /// Saves every entity in one transaction with a single commit; as with the batch Update, a
        /// failure partway through leaves nothing committed.
        /// </summary>
        public void Add(IEnumerable<T> entity)
        {
            using (var transaction = _transactionManager.GetSession().BeginTransaction())
            {
                foreach (var e in entity)
                {
                    _transactionManager.GetSession().Save(e);
                }
                transaction.Commit();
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
            return _transactionManager.GetSession().CreateCriteria<T>();
        }
    }
}
