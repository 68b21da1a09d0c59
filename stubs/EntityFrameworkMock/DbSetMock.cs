// Stand-in for the EntityFrameworkMock.Moq package, which is not served here: a Moq mock of an EF6 DbSet
// over an in-memory list, queried with LINQ to Objects; Add and Remove change the list.
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Moq;

namespace EntityFrameworkMock
{
    public class DbSetMock<TEntity> : Mock<DbSet<TEntity>> where TEntity : class
    {
        private readonly List<TEntity> entities;

        public DbSetMock(IEnumerable<TEntity> entities)
        {
            this.entities = entities == null ? new List<TEntity>() : entities.ToList();
            var query = this.entities.AsQueryable();

            As<IQueryable<TEntity>>().Setup(x => x.Provider).Returns(query.Provider);
            As<IQueryable<TEntity>>().Setup(x => x.Expression).Returns(query.Expression);
            As<IQueryable<TEntity>>().Setup(x => x.ElementType).Returns(query.ElementType);
            As<IQueryable<TEntity>>().Setup(x => x.GetEnumerator()).Returns(() => this.entities.GetEnumerator());

            Setup(x => x.Add(It.IsAny<TEntity>())).Returns<TEntity>(entity =>
            {
                this.entities.Add(entity);
                return entity;
            });
            Setup(x => x.Remove(It.IsAny<TEntity>())).Returns<TEntity>(entity =>
            {
                this.entities.Remove(entity);
                return entity;
            });
        }
    }
}
