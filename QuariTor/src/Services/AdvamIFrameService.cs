/*
 * Wraps the payment-provider iframe calls and the permit saves that follow them, sitting between
 * callers and the API repository. The session start and session query methods turn any exception
 * into a null result, so callers see failure as null rather than as an exception. Card saving and
 * both permit-saving methods log and rethrow instead. The two permit methods build the same
 * request from a PermitModel and send it. When the permit already has an Id, they copy the
 * server's new end time into the matching locally stored permit.
 */
using QuariTor.Repositories;
using BelsaDex;
using BelsaDex.Advam;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public class AdvamIFrameService :IAdvamIFrameService
    {
        readonly IApiRepository _apiRepository;
        /// <summary>
        /// Local permit store, read and written only when an existing permit is being extended.
        /// </summary>
        readonly IPermitsRepository _permitRepository;

        public AdvamIFrameService (IApiRepository apiRepository, IPermitsRepository permitRepository)
        {
            _apiRepository = apiRepository;
            _permitRepository = permitRepository;
        }

        /// <summary>
        /// Returns null when the request fails for any reason, including no connection, so the
        /// caller must test for null before using the session.
        /// </summary>
        public async Task<AdvamWebBankSessionInitResponse> GetIFrameSessionID(AdvamWebBankSessionInitParams sessionInitParams)
        {
            try
            {
                return await _apiRepository.GetIFrameSessionID(sessionInitParams);
            }
            catch (Exception)
            {

                return null;
            }

        }

        /// <summary>
        /// Same null-on-failure rule as session start; a null here does not tell a network error
        /// apart from a rejected query.
        /// </summary>
        public async Task<AdvamSessionQueryResultModel> AdvamIFrameSessionQuery(AdvamIFrameSessionQueryRequestModel advamIFrameSessionQueryRequestModel)
        {
            try
            {
                return await _apiRepository.AdvamIFrameSessionQuery(advamIFrameSessionQueryRequestModel);

            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Builds the save request from the permit and sends it with the payment session id;
        /// returns nothing, and any failure is written to the console and rethrown.
        /// </summary>
        public async Task SavePermitOnSuccessfulPayment(BelsaDex.Tariff.PermitModel permit, BelsaDex.Vehicle.VehicleModel vehicleModel,
            BelsaDex.Location.LocationModel location, string sessionId, int? blockId)
        {
            try
            {
                DateTime finishTime = permit.EndTime;
                // The null-conditional test is false when MaxStayModel is null, so the permit's
                // own EndTime stands; only a flagged max-stay error swaps in OrigEndDate.
                if (permit.MaxStayModel?.ErrorFound==true)
                {
                    finishTime = permit.MaxStayModel.OrigEndDate;
                }
                DateTime start = permit.StartTime;
                // SpecifyKind keeps the tick count and changes only the Kind flag, so 09:00 stays
                // 09:00; this step is skipped only when the local standard zone name is exactly
                // "GMT".
                if (TimeZoneInfo.Local.StandardName != "GMT")
                {
                    start = DateTime.SpecifyKind(start, DateTimeKind.Unspecified);
                    finishTime = DateTime.SpecifyKind(finishTime, DateTimeKind.Unspecified);
                }

                // TimeType follows blockId: a blockId of 5 gives TimeType 1 and SelectedBlockId 5,
                // while null gives 0 and null. PermitIdToExtend carries the permit's Id, which is
                // null for a new permit.
                var newPermitModelbase = new NewPermitModelbase()
                {
                    SelectedLocationId = permit.SiteId,
                    PermitStartDate = start,
                    PermitEndDate = finishTime,
                    SelectedVehicleId = permit.VehicleId,
                    SelectedCreditCardId = permit.CreditCardId,
                    PermitIdToExtend = permit.Id,
                    TimeType = blockId.HasValue ? 1 : 0,
                    StartTimeForBlock = start,
                    SelectedBlockId = blockId,
                    IFrameSessionId = sessionId

                };
                var newPermit=await _apiRepository.SavePermitOnSuccessfulPayment(newPermitModelbase);
                // Only extensions touch local storage. First throws if no stored permit has this
                // PermitId, and .Value throws if the server returned no end date; both land in the
                // catch and are rethrown.
                if (permit.Id.HasValue)
                {
                    var storedPermit = (await _permitRepository.GetAll()).First(model => model.PermitId == permit.Id.Value);
                    storedPermit.EndTime = newPermit.PermitEndDate.Value;
                    await _permitRepository.Save(storedPermit);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }



        /// <summary>
        /// Starts a session for adding a card rather than paying; failures come back as null like
        /// the other session calls.
        /// </summary>
        public async Task<AdvamWebBankSessionInitResponse> GetIFrameSessionIDInsertCard(AdvamWebBankSessionInitParams sessionInitParams)
        {

            try
            {
                return await _apiRepository.GetIFrameSessionIDInsertCard(sessionInitParams);
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Unlike the session calls, a failure here is rethrown, so the caller sees an exception
        /// rather than a null result.
        /// </summary>
        public async Task<AdvamInsertCreditCardResultModel> SaveCreditCardAfterAdvamCardInsert(AdvamSessionQueryResultModel sessionQueryResponse)
        {
            try
            {
                return await _apiRepository.SaveCreditCardAfterAdvamCardInsert(sessionQueryResponse);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

        }

        /// <summary>
        /// Null on any failure, like the other session calls.
        /// </summary>
        public async Task<AdvamWebBankSessionInitResponse> GetLoadedIFrameSessionID(AdvamWebBankSessionInitParams sessionInitParams)
        {

            try
            {
                return await _apiRepository.GetLoadedIFrameSessionID(sessionInitParams);
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Builds the same request as the paid path with IFrameSessionId left null and sends it to
        /// the no-payment endpoint; unlike the paid path, it returns the server's saved model.
        /// </summary>
        public async Task<NewPermitModelbase> SavePermitWithNoPayment(BelsaDex.Tariff.PermitModel permit,
            BelsaDex.Vehicle.VehicleModel vehicleModel, BelsaDex.Location.LocationModel location, int? blockId)
        {
            try
            {
                DateTime finishTime = permit.EndTime;
                if (permit.MaxStayModel?.ErrorFound==true)
                {
                    finishTime = permit.MaxStayModel.OrigEndDate;
                }


                DateTime start = permit.StartTime;
                if (TimeZoneInfo.Local.StandardName != "GMT")
                {
                    start = DateTime.SpecifyKind(start, DateTimeKind.Unspecified);
                    finishTime = DateTime.SpecifyKind(finishTime, DateTimeKind.Unspecified);
                }

                var newPermitModelbase = new NewPermitModelbase()
                {
                    SelectedLocationId = permit.SiteId,
                    PermitStartDate = start,
                    PermitEndDate = finishTime,
                    SelectedVehicleId = permit.VehicleId,
                    SelectedCreditCardId = permit.CreditCardId,
                    PermitIdToExtend = permit.Id,
                    TimeType = blockId.HasValue ? 1 : 0,
                    StartTimeForBlock = start,
                    SelectedBlockId = blockId,
                    IFrameSessionId=null

                };

                // The returned model supplies the end date written back to the stored permit and
                // is also the method's result.
                var newPermit = await _apiRepository.SavePermitHelperNoPayment(newPermitModelbase);
                if (permit.Id.HasValue)
                {
                    var storedPermit = (await _permitRepository.GetAll()).First(model => model.PermitId == permit.Id.Value);
                    storedPermit.EndTime = newPermit.PermitEndDate.Value;
                    await _permitRepository.Save(storedPermit);
                }
                return newPermit;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }


    }
}
