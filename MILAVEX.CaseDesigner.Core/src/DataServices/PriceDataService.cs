/*
 * Imports component prices from an API response into the user database and can clear them again.
 * Each method creates its own user context from the factory and disposes it in finally, and
 * UpdatePrices maps, scales and upserts every price by Code inside one transaction that is saved
 * once and then committed.
 */
using AutoMapper;
using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
    internal class PriceDataService : IPriceDataService
    {
        private readonly Func<UserDataModel> _userContext;
        private readonly IMapper _mapper;
        private readonly ILogger _logger;

        public PriceDataService(Func<UserDataModel> userContext, IMapper mapper, ILogger logger)
        {
            _userContext = userContext;
            _mapper = mapper;
            _logger = logger;
        }

        public async Task<bool> UpdatePrices(PriceResponse prices)
        {
            if (prices is null || prices.Prices.IsNotUsable()) return false;
            
            UserDataModel userCtx = _userContext.Invoke();
            try
            {
                await userCtx.Database.BeginTransactionAsync();

                foreach (var tmpPrice in prices.Prices)
                {
                    var newPrice = _mapper.Map<ComponentPrice>(tmpPrice);
                    // The stored price is the mapped price divided by the item's Factor, rounded
                    // to three decimals: 12.5 with Factor 4 gives 3.125, and 10 with Factor 3
                    // gives 3.333.
                    newPrice.Price = Math.Round(newPrice.Price / tmpPrice.Factor, 3);

                    // This queries the database, so it finds rows saved before this call but not
                    // prices added earlier in this loop.
                    var existingPrice = userCtx.ComponentPrices.FirstOrDefault(x => x.Code == newPrice.Code);

                    if (existingPrice is not null)
                    {
                        // Copying the stored key keeps SetValues from changing the Id, so the
                        // tracked row is updated in place and the insert is skipped.
                        newPrice.Id = existingPrice.Id;
                        userCtx.Entry(existingPrice).CurrentValues.SetValues(newPrice);
                        continue;
                    }

                    await userCtx.AddAsync(newPrice);
                }

                await userCtx.SaveChangesAsync();
                await userCtx.Database.CommitTransactionAsync();
                return true;
            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back and the exception is logged and
                // reported as false rather than rethrown.
                await userCtx.Database.RollbackTransactionAsync();
                _logger.Log($"Error in UpdatePrices User Prices with exception {ex}");
                return false;
            }
            finally
            {
               if (userCtx is not null)
                   await userCtx.DisposeAsync();
            }
        }

        public async Task<bool> RemoveAll()
        {
            UserDataModel userCtx = _userContext.Invoke();
            try
            {
                // Every stored price is marked for deletion and removed in one save. There is no
                // catch, so errors reach the caller.
                userCtx.RemoveRange(userCtx.ComponentPrices);
                await userCtx.SaveChangesAsync();
                return true;
            }
            finally
            {
                if (userCtx is not null)
                    await userCtx.DisposeAsync();
            }
        }
    }
}
