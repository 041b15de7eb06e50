/*
 * Generic persistence contract for reference-type entities, offering key lookup, filtered queries,
 * and single or batch inserts and updates.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SettlementRules.Core.Repositories.Contracts
{
    public interface IRepository<T> where T : class
    {
        T Get(long id);

        void Add(T entity);

        void Update(T entity);

        void Update(IEnumerable<T> entity);

        void Add(IEnumerable<T> entity);

        /// <summary>
        /// Takes an expression tree rather than a compiled delegate, so an implementation can
        /// inspect the filter.
        /// </summary>
        IEnumerable<T> Get(Expression<Func<T, bool>> predicate);
    }
}
