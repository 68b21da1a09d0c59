// Stand-in for the EntityFrameworkMock.Moq package, which is not served here: a Moq mock of an EF6 context
// whose DbSet properties are answered by in-memory DbSetMock instances.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq.Expressions;
using Moq;

namespace EntityFrameworkMock
{
    public class DbContextMock<TDbContext> : Mock<TDbContext> where TDbContext : DbContext
    {
        public DbContextMock(params object[] args) : base(args)
        {
            Setup(x => x.SaveChanges()).Returns(0);
        }

        public DbSetMock<TEntity> CreateDbSetMock<TEntity>(Expression<Func<TDbContext, DbSet<TEntity>>> dbSetSelector, IEnumerable<TEntity> entities) where TEntity : class
        {
            var dbSetMock = new DbSetMock<TEntity>(entities);
            Setup(dbSetSelector).Returns(() => dbSetMock.Object);
            return dbSetMock;
        }
    }
}
