/*
 * Declares Guid-keyed queries for ReferralSettlement entities on top of the generic repository.
 * The filters cover settlement number, decimal ranges for settlement and refunded amounts, a
 * PaymentStatus, a payment method id, a paid-time range, description and a referral id. The
 * navigation-property list and GetCountAsync share this filter set, so a page and its total can
 * use one argument list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Referrals;

public interface IReferralSettlementRepository : IRepository<ReferralSettlement, Guid>
{
    Task<ReferralSettlementWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Each amount and the paid time are bounded by separate nullable Min and Max values, so a
    /// range can be left open on either side.
    /// </summary>
    Task<List<ReferralSettlementWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string? filterText = null, string? settlementNumber = null, decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null, PaymentStatus? paymentState = null, Guid? paymentMethodId = null, System.DateTime? paidTimeMin = null, System.DateTime? paidTimeMax = null, string? description = null, Guid? referralId = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Keeps paymentMethodId but drops referralId, so this method cannot narrow settlements to one
    /// referral.
    /// </summary>
    Task<List<ReferralSettlement>> GetListAsync(string? filterText = null, string? settlementNumber = null, decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null, PaymentStatus? paymentState = null, Guid? paymentMethodId = null, System.DateTime? paidTimeMin = null, System.DateTime? paidTimeMax = null, string? description = null, string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(string? filterText = null, string? settlementNumber = null, decimal? settlementAmountMin = null, decimal? settlementAmountMax = null, decimal? refundedAmountMin = null, decimal? refundedAmountMax = null, PaymentStatus? paymentState = null, Guid? paymentMethodId = null, System.DateTime? paidTimeMin = null, System.DateTime? paidTimeMax = null, string? description = null, Guid? referralId = null, CancellationToken cancellationToken = default);
}
