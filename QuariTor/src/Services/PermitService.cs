/*
 * Lists and looks up permits from the local store, requests draft permits from the API, and
 * submits new or extended permits to the API. Only extensions update the local store, by copying
 * the server's end time onto the stored permit; a brand-new permit is written only to the server
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariTor.Repositories;
using BelsaDex;
using BelsaDex.Location;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace QuariTor.Services
{
    internal class PermitService : IPermitService
    {
        private readonly IPermitsRepository _permitRepository;
        private readonly IApiRepository _apiRepository;

        public PermitService(IPermitsRepository permitRepository, IApiRepository apiRepository)
        {
            _permitRepository = permitRepository;
            _apiRepository = apiRepository;
        }

        public Task<IEnumerable<PermitDisplayModel>> GetAll()
        {
            return _permitRepository.GetAll();
        }

        /// <summary>
        /// blockId chooses the time type sent to the API: a value sends TimeType 1 together with
        /// the block Id and start time, while null sends TimeType 0.
        /// </summary>
        public async Task Save(PermitModel permit, VehicleModel vehicleModel, LocationModel location, string cvv,int? blockId)
        {
            DateTime endTime = permit.EndTime;
            // A missing MaxStayModel counts as no error. When the max-stay check has flagged an
            // error, the original end date is sent instead of permit.EndTime.
            if (permit.MaxStayModel?.ErrorFound ?? false)
            {
                endTime = permit.MaxStayModel.OrigEndDate;
            }
            
            // Api operation
            var newPermit = await _apiRepository.SavePermit(new NewPermitModelbase
            {
                SelectedLocationId = permit.SiteId,
                PermitStartDate = permit.StartTime,
                PermitEndDate = endTime,
                SelectedVehicleId = permit.VehicleId,
                SelectedCreditCardId = permit.CreditCardId,
                PermitIdToExtend = permit.Id,
                TimeType = blockId.HasValue ? 1 : 0,
                StartTimeForBlock = permit.StartTime, // Needed if block
                SelectedBlockId = blockId// Needed if block
            });
            
            // DB operation
            
            // Update
            if (permit.Id.HasValue)
            {
                // A set permit.Id means an extension. First throws if that permit is not in the
                // local store, and .Value on PermitEndDate throws if the API returned no end date.
                var storedPermit = (await _permitRepository.GetAll()).First(model => model.PermitId == permit.Id.Value);
                storedPermit.EndTime = newPermit.PermitEndDate.Value;

                // Update Db
                await _permitRepository.Save(storedPermit);
            }
        }

        public Task<PermitDisplayModel> GetById(int permitId)
        {
            return _permitRepository.GetById(permitId);
        }

        public async Task<PermitModel> GetNewPermit(NewPermitRequestModel newpermit)
        {
            return await _apiRepository.GetNewPermit(newpermit);
        }
    }
}
