/*
 * Entity Framework context exposing Employee rows through the Employees set.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace FendaTec.Dao
{
    public class DatabaseContext : DbContext
    {
        public DbSet<Employee> Employees { get; set; }
    }
}
