/*
 * An EF Core context with one Video table, configured by the options that Program registers with
 * SQLite.
 */
using Microsoft.EntityFrameworkCore;
using WaitApp.Remote.Service.Models;

namespace WaitApp.Remote.Service.Data
{
    public class ApplicationDbContext : DbContext
    {
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options)
            : base(options)
        {
        }

        public DbSet<Video> Video { get; set; }
    }
}
