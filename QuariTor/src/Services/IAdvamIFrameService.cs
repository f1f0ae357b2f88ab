/*
 * Declares the payment-frame operations around a card session. A caller obtains a session id,
 * queries that session's result, and then saves a permit for the queried session id or saves the
 * card the session inserted. Session ids can be requested for a payment, a card-only insert or a
 * loaded frame. A permit can also be saved without any payment.
 */
using BelsaDex.Advam;
using BelsaDex.Location;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using System.Threading.Tasks;

namespace QuariTor.Services
{
    public interface IAdvamIFrameService
    {

        Task<AdvamWebBankSessionInitResponse> GetIFrameSessionID(AdvamWebBankSessionInitParams sessionInitParams);

        Task<AdvamSessionQueryResultModel> AdvamIFrameSessionQuery(AdvamIFrameSessionQueryRequestModel advamIFrameSessionQueryRequestModel);

        /// <summary>
        /// The blockId parameter is nullable, so a permit can be saved without a block.
        /// </summary>
        Task SavePermitOnSuccessfulPayment(PermitModel permit, VehicleModel vehicleModel, LocationModel location, string sessionIdToQuery, int? blockId);

        Task<AdvamWebBankSessionInitResponse> GetIFrameSessionIDInsertCard(AdvamWebBankSessionInitParams sessionInitParams);

        Task<AdvamInsertCreditCardResultModel> SaveCreditCardAfterAdvamCardInsert(AdvamSessionQueryResultModel sessionQueryResponse);

        Task<AdvamWebBankSessionInitResponse> GetLoadedIFrameSessionID(AdvamWebBankSessionInitParams sessionInitParams);

        Task<BelsaDex.NewPermitModelbase> SavePermitWithNoPayment(PermitModel permitModel, VehicleModel vehicleModel, LocationModel locationModel, int? blockId);
    }
}
