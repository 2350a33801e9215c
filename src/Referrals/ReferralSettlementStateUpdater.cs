/*
 * Distributed event handlers that keep a referral's settlement state in line with its settlements
 * after one is created, updated or deleted. Each handler switches to the event's tenant and loads
 * the referral. It recomputes the total of completed settlements through
 * IReferralSettlementManager and compares it with the maximum, BasicAmount times Point percent,
 * with both rounded to four places. A total strictly between zero and the maximum sets
 * SettlementInProgress, and a total equal to the maximum sets SettledInFull. For update and delete
 * only, a zero total sets NotSettled. A Closed referral is never changed, and a total above the
 * maximum leaves the state as it is.
 */
using JetBrains.Annotations;
using System;
using Volo.Abp.Domain.Services;
using Volo.Abp.Guids;
using Volo.Abp;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using System.Threading.Tasks;
using Volo.Abp.Uow;
using Microsoft.Extensions.Logging;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Timing;

namespace Zaltavan.School.Referrals;

/// <summary>
/// Automatically create or update referral settlement state or document state by the lifecycle of its referral settlement entry.
/// </summary>
public class ReferralSettlementStateUpdater :
    IDistributedEventHandler<ReferralSettlementCreatedEto>,
    IDistributedEventHandler<ReferralSettlementUpdatedEto>,
    IDistributedEventHandler<ReferralSettlementDeletedEto>,
    ITransientDependency
{
    /// <summary>
    /// Both the total and the maximum are rounded to this many places before comparison, so the
    /// equality test for SettledInFull compares equally rounded values.
    /// </summary>
    private const int magnitudeDecimalPlace = 4;

    private readonly IReferralManager _referralManager;
    private readonly IReferralSettlementManager _referralSettlementManager;
    private readonly IReferralRepository _referralRepository; 
    private readonly IReferralSettlementRepository _referralSettlementRepository;
    private readonly ICurrentTenant _currentTenant;
    private readonly IClock _clock;
    private readonly ILogger _logger;

    public ReferralSettlementStateUpdater(
        IReferralManager referralManager, 
        IReferralSettlementManager referralSettlementManager,
         IReferralRepository referralRepository, 
        IReferralSettlementRepository referralSettlementRepository,
        ICurrentTenant currentTenant,
        IClock clock,
        ILogger<ReferralSettlementStateUpdater> logger)
    {
        _referralManager = referralManager;
        _referralSettlementManager = referralSettlementManager;
        _referralRepository = referralRepository;
        _referralSettlementRepository = referralSettlementRepository;
        _currentTenant = currentTenant;
        _clock = clock;
        _logger = logger;
    }

    /// <summary>
    /// Has no zero-total branch: if the new settlement leaves the completed total at zero, for
    /// example because its payment is not Completed, the referral's state is left unchanged.
    /// </summary>
    [UnitOfWork]
    public virtual async Task HandleEventAsync(ReferralSettlementCreatedEto eventData)
    {
        using (_currentTenant.Change(eventData.TenantId))
        {
            // GetAsync throws if no referral with this id exists in the tenant, which ends the
            // handler before any state change.
            var referral = await _referralRepository.GetAsync(eventData.ReferralId);
            // The total comes from stored settlements with Completed payments, not from the
            // SettlementAmount carried in the event.
            var cumulativeSettlementAmount = Math.Round(await _referralSettlementManager.GetReferralCumulativeSettlementAmountAsync(eventData.TenantId, eventData.ReferralId), magnitudeDecimalPlace);
            // Point is divided by 100d as a double and converted to decimal. Example: BasicAmount
            // 2000 and Point 15 give 2000 × 0.15, which rounds to 300.0000.
            var maximumSettlementAmount = Math.Round(referral.BasicAmount * (decimal)(referral.Point / 100d), magnitudeDecimalPlace);
            // Example with a maximum of 300: a total of 120 gives SettlementInProgress, 300 gives
            // SettledInFull, and 0 or 350 leave the state untouched.
            if (cumulativeSettlementAmount > decimal.Zero && cumulativeSettlementAmount < maximumSettlementAmount)
            {
                // A Closed referral keeps its state whatever the total, and nothing is logged for
                // it.
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.SettlementInProgress);
                    // A line is logged only when the state is written, and its timestamp comes
                    // from DateTime.Now.
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.SettlementInProgress} on {DateTime.Now} when create a new settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");
                }                
            }
            else if (cumulativeSettlementAmount == maximumSettlementAmount)
            {
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    // When the maximum is zero, a zero total fails the first test and matches
                    // here, so the referral becomes SettledInFull.
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.SettledInFull);
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.SettledInFull} on {DateTime.Now} when create a new settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");
                }                
            }           
                    
        }
    }

    /// <summary>
    /// Same computation as on creation, plus a zero-total branch. An update that leaves the
    /// referral with no completed amount, while the maximum is above zero, returns it to
    /// NotSettled.
    /// </summary>
    [UnitOfWork]
    public virtual async Task HandleEventAsync(ReferralSettlementUpdatedEto eventData)
    {

        using (_currentTenant.Change(eventData.TenantId))
        {
            var referral = await _referralRepository.GetAsync(eventData.ReferralId);
            var cumulativeSettlementAmount = Math.Round(await _referralSettlementManager.GetReferralCumulativeSettlementAmountAsync(eventData.TenantId, eventData.ReferralId), magnitudeDecimalPlace);
            var maximumSettlementAmount = Math.Round(referral.BasicAmount * (decimal)(referral.Point / 100d), magnitudeDecimalPlace);
            if (cumulativeSettlementAmount > decimal.Zero && cumulativeSettlementAmount < maximumSettlementAmount)
            {
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.SettlementInProgress);
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.SettlementInProgress} on {DateTime.Now} when update the settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");
                }                
            }
            else if (cumulativeSettlementAmount == maximumSettlementAmount)
            {
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.SettledInFull);
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.SettledInFull} on {DateTime.Now} when update the settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");
                }                
            }
            else if (cumulativeSettlementAmount == decimal.Zero)
            {
                // Reached only when the maximum is not zero, because a zero maximum with a zero
                // total is caught by the equality branch above.
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.NotSettled);
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.NotSettled} on {DateTime.Now} when update the settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");
                }
            }
                       
        }
    }

    /// <summary>
    /// The recomputed total reflects whatever settlements the repository holds when this event is
    /// handled. The three branches and the Closed guard are the same as in the update handler.
    /// </summary>
    [UnitOfWork]
    public virtual async Task HandleEventAsync(ReferralSettlementDeletedEto eventData)
    {
        using (_currentTenant.Change(eventData.TenantId))
        {
            // As in the other handlers, a missing referral makes GetAsync throw and no state is
            // written.
            var referral = await _referralRepository.GetAsync(eventData.ReferralId);
            var cumulativeSettlementAmount = Math.Round(await _referralSettlementManager.GetReferralCumulativeSettlementAmountAsync(eventData.TenantId, eventData.ReferralId), magnitudeDecimalPlace);
            var maximumSettlementAmount = Math.Round(referral.BasicAmount * (decimal)(referral.Point / 100d), magnitudeDecimalPlace);
            // If deletion brings the total down to zero, the referral goes back to NotSettled.
            if (cumulativeSettlementAmount > decimal.Zero && cumulativeSettlementAmount < maximumSettlementAmount)
            {
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.SettlementInProgress);
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.SettlementInProgress} on {DateTime.Now} when delete the settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");                   
                }                
            }
            else if (cumulativeSettlementAmount == maximumSettlementAmount)
            {
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.SettledInFull);
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.SettledInFull} on {DateTime.Now} when delete the settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");
                }                
            }
            else if (cumulativeSettlementAmount == decimal.Zero)
            {
                if (referral.SettlementState != SettlementStatus.Closed)
                {
                    await _referralManager.UpdateSettlementStateAsync(eventData.TenantId, eventData.ReferralId, SettlementStatus.NotSettled);
                    _logger.LogInformation($"Tenant {eventData.TenantId}, update referral {eventData.ReferralId} settlement state to {SettlementStatus.NotSettled} on {DateTime.Now} when delete the settlement, cumulativeSettlementAmount {cumulativeSettlementAmount}, maximumSettlementAmount {maximumSettlementAmount}");
                }
            }
            
        }
    }
}
