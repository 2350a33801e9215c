/*
 * Declares the school domain's ABP module. The DependsOn attributes make the framework load and
 * configure each listed module before this one. ConfigureServices then sets options on the shared
 * service collection. It turns multi-tenancy on, registers one newsletter preference, supplies
 * Tencent Cloud credentials and SMS defaults, and has StaffPayStructure changes published
 * automatically as distributed events carrying StaffPayStructureEto.
 */
using Volo.Abp.Emailing;
using Volo.Abp.Identity;
using Volo.Abp.OpenIddict;
using Volo.Saas;
using Volo.Abp.Modularity;
using Volo.Abp.AuditLogging;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.BackgroundJobs.Quartz;
using Volo.Abp.BackgroundWorkers.Quartz;
using Volo.Abp.Caching;
using Volo.Abp.FeatureManagement;
using Volo.Abp.Localization;
using Volo.Abp.MultiTenancy;
using Volo.Abp.PermissionManagement.Identity;
using Volo.Abp.PermissionManagement.OpenIddict;
using Volo.Abp.SettingManagement;
using Volo.Abp.TextTemplateManagement;
using Volo.Abp.Gdpr;
using Volo.CmsKit;
using Volo.Abp.LanguageManagement;
using Zaltavan.FM;
using Volo.Abp.Commercial.SuiteTemplates;
using Volo.Abp.BlobStoring.Database;
using Volo.CmsKit.Newsletters;
using Zaltavan.School.Localization;
using EasyAbp.Abp.Sms.TencentCloud;
using EasyAbp.Abp.TencentCloud.Common;
using EasyAbp.Abp.TencentCloud.Sms;
using EasyAbp.FileManagement;
using EasyAbp.Abp.SettingUi;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Zaltavan.School.Staffs;

namespace Zaltavan.School;

/// <summary>
/// DependsOn can be repeated, and the framework combines the types from every attribute, so a new
/// dependency works the same whichever attribute it is added to.
/// </summary>
[DependsOn(
    typeof(SchoolDomainSharedModule),
    typeof(AbpAuditLoggingDomainModule),
    typeof(AbpCachingModule),
    typeof(AbpBackgroundJobsDomainModule),
    typeof(AbpFeatureManagementDomainModule),
    typeof(AbpPermissionManagementDomainIdentityModule),
    typeof(AbpPermissionManagementDomainOpenIddictModule),
    typeof(AbpSettingManagementDomainModule),
    typeof(AbpEmailingModule),
    typeof(AbpIdentityProDomainModule),
    typeof(AbpOpenIddictProDomainModule),
    typeof(SaasDomainModule),
    typeof(TextTemplateManagementDomainModule),
    typeof(LanguageManagementDomainModule),
    typeof(VoloAbpCommercialSuiteTemplatesModule),
    typeof(AbpGdprDomainModule),
    typeof(CmsKitProDomainModule),
    typeof(BlobStoringDatabaseDomainModule)
    )]
[DependsOn(
    typeof(AbpSmsTencentCloudModule)
)]
[DependsOn(
    typeof(FMDomainModule)
)]
[DependsOn(
    typeof(FileManagementDomainModule)
)]
[DependsOn(
    typeof(AbpSettingUiDomainModule)
)]
public class SchoolDomainModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Turns on ABP multi-tenancy, which the TenantId on each IMultiTenant entity in this
        // domain relies on.
        Configure<AbpMultiTenancyOptions>(options =>
        {
            options.IsEnabled = true;
        });
        
        Configure<NewsletterOptions>(options =>
        {
            // The preference key and both display texts are localization keys resolved through
            // SchoolResource, not literal text.
            options.AddPreference(
                "Newsletter_Default",
                new NewsletterPreferenceDefinition(
                    LocalizableString.Create<SchoolResource>("NewsletterPreference_Default"),
                    privacyMessageTitle: LocalizableString.Create<SchoolResource>("NewsletterPrivacyAcceptMessage")
            ));
        });

        // Credentials shared by the Tencent Cloud modules, including the SMS sender brought in by
        // AbpSmsTencentCloudModule.
        Configure<AbpTencentCloudCommonOptions>(options =>
        {
            options.SecretId = "<TENCENT_CLOUD_SECRET_ID>";
            options.SecretKey = "<TENCENT_CLOUD_SECRET_KEY>";
        });
        
        // Application id and signature that SMS sending falls back to when a send names none of
        // its own.
        Configure<AbpTencentCloudSmsOptions>(options =>
        {
            options.DefaultSmsSdkAppid = "<TENCENT_CLOUD_SMS_APP_ID>";
            options.DefaultSign = "示例签名";
        });
        
        // AutoEventSelectors makes ABP publish created, updated and deleted distributed events for
        // StaffPayStructure. The EtoMappings entry makes those events carry a
        // StaffPayStructureEto. Without it they would carry a bare EntityEto holding only the type
        // and key.
        Configure<AbpDistributedEntityEventOptions>(options =>
        {
            options.AutoEventSelectors.Add<StaffPayStructure>();
            options.EtoMappings.Add<StaffPayStructure, StaffPayStructureEto>();
        });
    }
}
