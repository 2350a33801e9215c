/*
 * Refreshes the stored reward points balance of every active student who has a linked user, for
 * one tenant per run. Inside a unit of work and the job's tenant, it first sets the culture from
 * the default language setting. It then loads the matching students, asks the reward points
 * manager for each user's balance, and writes all of them back in one bulk update before
 * completing the unit of work.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Zaltavan.School.Localization;
using Zaltavan.School.RewardPoints;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Linq;
using Volo.Abp.Localization;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Timing;
using Volo.Abp.Uow;
using Volo.Abp.Settings;

namespace Zaltavan.School.Students.BackgroundJobs
{
    public class PointsBalanceSyncJob : AsyncBackgroundJob<PointsBalanceSyncJobArgs>, ITransientDependency
    {
        private readonly IStringLocalizer<SchoolResource> _localizer;
        private readonly ICurrentTenant _currentTenant;
        private readonly IAsyncQueryableExecuter _asyncExecuter;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IDistributedEventBus _distributedEventBus;
        private readonly IClock _clock;
        private readonly ISettingProvider _settingProvider;
        private readonly IStudentRepository _studentRepository;
        private readonly IRewardPointsManager _rewardPointsManager;//积分


        public PointsBalanceSyncJob(
            IStringLocalizer<SchoolResource> localizer,
            ICurrentTenant currentTenant,
            IAsyncQueryableExecuter asyncExecuter,
            IUnitOfWorkManager unitOfWorkManager,
            IDistributedEventBus distributedEventBus,
            IClock clock,
             ISettingProvider settingProvider,
            IStudentRepository studentRepository,
            IRewardPointsManager rewardPointsManager)
        {
            _localizer = localizer;
            _currentTenant = currentTenant;
            _asyncExecuter = asyncExecuter;
            _unitOfWorkManager = unitOfWorkManager;
            _distributedEventBus = distributedEventBus;
            _clock = clock;
            _settingProvider = settingProvider;
            _studentRepository = studentRepository;
            _rewardPointsManager = rewardPointsManager;
        }

        [UnitOfWork]
        public async override Task ExecuteAsync(PointsBalanceSyncJobArgs args)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                // A null TenantId runs the job for the host.
                using (_currentTenant.Change(args.TenantId))
                {
                    var defaultLanguage = await _settingProvider.GetOrNullAsync(LocalizationSettingNames.DefaultLanguage);
                    if (defaultLanguage == null)
                    {
                        defaultLanguage = "zh-Hans;zh-Hans";
                    }

                    string cultureName = "zh-Hans", uiCultureName = "zh-Hans";

                    var cultureArray = defaultLanguage.Split(";");
                    // The setting is read as "culture;uiCulture". A value without ";" leaves both
                    // names at zh-Hans, and a missing setting falls back to the same pair.
                    if (cultureArray.Length > 1)
                    {
                        cultureName = defaultLanguage.Split(";")[0];
                        uiCultureName = defaultLanguage.Split(";")[1];
                    }

                    CultureHelper.Use(cultureName, uiCultureName);

                    var queryable = await _studentRepository.GetQueryableAsync();
                    // Only students with a linked user and IsActive true are loaded; all of them
                    // are tracked and saved below.
                    queryable = queryable.Where(x => x.AppUserId.HasValue && x.IsActive == true);

                    var activeStudents = await _asyncExecuter.ToListAsync(queryable);

                    foreach (var curStudent in activeStudents)
                    {
                        if (curStudent.AppUserId.HasValue)
                        {
                            // An empty user id keeps the student's current balance, since no
                            // lookup is made for it.
                            if (curStudent.AppUserId.Value != Guid.Empty)
                            {
                                curStudent.PointsBalance= await _rewardPointsManager.GetRewardPointsBalanceAsync(curStudent.AppUserId.Value);
                            }
                        }
                    }

                    // With no matching students the update is skipped. Otherwise every loaded
                    // student is written, changed or not, and true asks the repository to save
                    // immediately.
                    if (activeStudents.Count > 0)
                    {
                       await _studentRepository.UpdateManyAsync(activeStudents, true);
                    }
                }

                await uow.CompleteAsync();
            }
        }
    }

    /// <summary>
    /// Carries only the tenant, so each queued job covers every active student of that tenant; null
    /// means the host.
    /// </summary>
    [Serializable]
    public class PointsBalanceSyncJobArgs
    {
        public Nullable<Guid> TenantId { get; set; }
    }
}
