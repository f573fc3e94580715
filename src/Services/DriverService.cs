/*
 * Lists all drivers and adds new ones through the ItDbContext passed to the constructor. Each add
 * calls SaveChanges right after adding the entity, either blocking or awaited, so the driver is
 * written before the call returns or the task completes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using InfractionTracker.Models;

namespace InfractionTracker.Services
{
    public class DriverService
    {
        private readonly ItDbContext dbContext;

        public DriverService(ItDbContext dbContext) {
            this.dbContext = dbContext;
        }

        public List<Driver> GetAllDrivers()
        {
            return dbContext.Drivers.ToList();
        }
        public void AddDriver(Driver driver)
        {
            dbContext.Drivers.Add(driver);
            dbContext.SaveChanges();
        }
        public async Task AddDriverAsync(Driver driver)
        {
            dbContext.Drivers.Add(driver);
            await dbContext.SaveChangesAsync();
        }
    }
}
