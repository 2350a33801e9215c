// Stand-ins for modules that the domain module names in [DependsOn] and that bring nothing the
// project uses beyond the setting and localization systems they bring in (audit logging, features, permissions, e-mailing, OpenIddict, text templates,
// languages, suite templates, GDPR, database blob storing, and the maker's FM, file management
// and setting UI modules).
using Volo.Abp.Modularity;

namespace Volo.Abp.AuditLogging { public class AbpAuditLoggingDomainModule : AbpModule { } }
namespace Volo.Abp.FeatureManagement { public class AbpFeatureManagementDomainModule : AbpModule { } }
namespace Volo.Abp.PermissionManagement.Identity { public class AbpPermissionManagementDomainIdentityModule : AbpModule { } }
namespace Volo.Abp.PermissionManagement.OpenIddict { public class AbpPermissionManagementDomainOpenIddictModule : AbpModule { } }
namespace Volo.Abp.Emailing { public class AbpEmailingModule : AbpModule { } }
namespace Volo.Abp.OpenIddict { public class AbpOpenIddictProDomainModule : AbpModule { } }
namespace Volo.Abp.TextTemplateManagement { public class TextTemplateManagementDomainModule : AbpModule { } }
namespace Volo.Abp.LanguageManagement { [DependsOn(typeof(Localization.AbpLocalizationModule))] public class LanguageManagementDomainModule : AbpModule { } }
namespace Volo.Abp.SettingManagement { [DependsOn(typeof(Settings.AbpSettingsModule))] public class AbpSettingManagementDomainModule : AbpModule { } }
namespace Volo.Abp.Commercial.SuiteTemplates { public class VoloAbpCommercialSuiteTemplatesModule : AbpModule { } }
namespace Volo.Abp.Gdpr { public class AbpGdprDomainModule : AbpModule { } }
namespace Volo.Abp.BlobStoring.Database { public class BlobStoringDatabaseDomainModule : AbpModule { } }
namespace Zaltavan.FM { public class FMDomainModule : AbpModule { } }
namespace EasyAbp.FileManagement { public class FileManagementDomainModule : AbpModule { } }
namespace EasyAbp.Abp.SettingUi { public class AbpSettingUiDomainModule : AbpModule { } }
