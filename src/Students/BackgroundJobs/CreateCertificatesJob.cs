/*
 * Renders certificate images for a list of students as a background job, then zips the batch
 * folder. ExecuteAsync switches to the job's tenant, reads a distributed cache entry per student
 * keyed by student id and batch name, and calls CreateCertificateAsync only when that entry exists
 * and is not yet marked created. CreateCertificateAsync gathers student, leave record and setting
 * values, draws text, date and stamp onto a background image, and writes a PNG under
 * certificates/{tenant}/{batch}/{today}. It then flips the cache entry to created. Every generated
 * path passes through EnsureInsideFolder before it is touched.
 */
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Threading;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Localization;
using Volo.Abp.Localization;
using Volo.Abp.Uow;
using Zaltavan.School.Localization;
using Zaltavan.School.Approvals;
using Volo.Abp.Settings;

namespace Zaltavan.School.Students.BackgroundJobs
{
    /// <summary>
    /// The readonly fields only hold injected services; progress across runs is tracked through the
    /// certificate cache entries and the files written to disk.
    /// </summary>
    public class CreateCertificatesJob : AsyncBackgroundJob<CreateCertificatesJobArgs>, ITransientDependency
    {
        private readonly ICurrentTenant _currentTenant;
        private readonly IAsyncQueryableExecuter _asyncExecuter;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IDistributedEventBus _distributedEventBus;
        private readonly AppFolderOptions _appFolderOptions;
        private readonly ISettingProvider _settingProvider;
        private readonly ILeaveSchoolRepository _leaveSchoolRepository;
        private readonly IStudentRepository _studentRepository;
        private readonly IStringLocalizer<SchoolResource> _localizer;
        private readonly IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> _certificateCreatedCache;
        private readonly ICancellationTokenProvider _cancellationTokenProvider;

        public CreateCertificatesJob(
            ICurrentTenant currentTenant,
            IAsyncQueryableExecuter asyncExecuter,
            IUnitOfWorkManager unitOfWorkManager,
            IDistributedEventBus distributedEventBus,
            IOptions<AppFolderOptions> appFolderOptions,
            ISettingProvider settingProvider,
            ILeaveSchoolRepository leaveSchoolRepository,
            IStudentRepository studentRepository,
            IStringLocalizer<SchoolResource> localizer,
            IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> certificateCreatedCache,
            ICancellationTokenProvider cancellationTokenProvider)
        {
            _currentTenant = currentTenant;
            _asyncExecuter = asyncExecuter;
            _unitOfWorkManager = unitOfWorkManager;
            _distributedEventBus = distributedEventBus;
            // The options value is read once here; ImagesFolder and FontsFolder are the bases of
            // every path this job builds.
            this._appFolderOptions = appFolderOptions.Value;
            _settingProvider = settingProvider;
            _leaveSchoolRepository=leaveSchoolRepository;
            _studentRepository=studentRepository;
            _localizer = localizer;
            _certificateCreatedCache = certificateCreatedCache;
            _cancellationTokenProvider= cancellationTokenProvider;
        }

        [UnitOfWork]
        public async override Task ExecuteAsync(CreateCertificatesJobArgs args)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                // A null TenantId means the host, which also shows up as "host" in the folder
                // names below.
                using (_currentTenant.Change(args.TenantId))
                {
                    foreach (var studentId in args.StudentIds)
                    {
                        // Checked before each student, so a cancelled job stops between students;
                        // certificates already written stay on disk.
                        _cancellationTokenProvider.Token.ThrowIfCancellationRequested();

                        if (!_cancellationTokenProvider.Token.IsCancellationRequested)
                        {
                            // The key combines student and batch, so the same student in two
                            // batches is tracked separately.
                            var cache = _certificateCreatedCache.Get(new CertificateCreatedCacheKey { StudentId= studentId,BatchName=args.BatchName });
                            // A student is skipped when there is no entry at all or when it is
                            // already marked created. Only students whose entry was set with
                            // Created false get rendered, and rerunning the batch while the
                            // created entry lives renders nothing new for them.
                            if (cache != null && !cache.Created)
                            {
                                await CreateCertificateAsync(studentId, args);
                            }
                        }
                    }

                    await _unitOfWorkManager.Current.SaveChangesAsync();

                    var batchName = args.BatchName;
                    // Uses the same "host" fallback as CreateCertificateAsync, so the zip source
                    // is the folder the certificates were written into.
                    var tenantId = args.TenantId.HasValue ? args.TenantId.Value.ToString() : "host";
                    // Example: ImagesFolder "/data/img", host tenant, batch "B1" gives folder
                    // /data/img/certificates/host/B1 and archive
                    // /data/img/certificates/host/B1.zip beside it.
                    var folderPath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{batchName}";
                    var zipPath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{batchName}.zip";
                    var certificatesFolder = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}";
                    // Both checks run before any directory or archive is created. A batch name of
                    // "../x" resolves to certificates/x, which is outside certificates/host/, so
                    // it throws.
                    EnsureInsideFolder(certificatesFolder, folderPath);
                    EnsureInsideFolder(certificatesFolder, zipPath);

                    // Created even when no certificate was rendered, so the zip step has a source;
                    // such a batch yields an empty archive.
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }

                    // The archive includes the per-day subfolders. CreateFromDirectory throws if
                    // the zip file already exists, so the same batch can be zipped again only
                    // after the old archive is gone.
                    ZipFile.CreateFromDirectory(folderPath, zipPath);

                    await _unitOfWorkManager.Current.SaveChangesAsync();
                }

                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the path to start with the base plus a
        /// trailing separator, compared ordinally and case-sensitively. Example: with base /c/t,
        /// the path /c/t2/x would prefix-match "/c/t", but it does not match "/c/t/", so it throws.
        /// </summary>
        private static void EnsureInsideFolder(string baseFolder, string path)
        {
            var fullBase = Path.GetFullPath(baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(fullBase, StringComparison.Ordinal))
            {
                throw new ArgumentException("The batch name must refer to a folder inside the certificates folder.", nameof(path));
            }
        }



        /// <summary>
        /// Builds one certificate image for a student and writes it to disk. It then marks the
        /// student's cache entry for this batch as created, which ExecuteAsync relies on to skip
        /// the student later.
        /// </summary>
        protected virtual async Task CreateCertificateAsync(Guid studentId, CreateCertificatesJobArgs args)
        {
            // This format string takes the student's serial number as {0}. It is applied only when
            // both it and the serial number are non-empty.
            var certificateSerialNumberPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateSerialNumber");
            var certificateSerialNumber = string.Empty;

            var certificateIssuingAuthority = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateIssuingAuthority");

            var remark = string.Empty;

            var leaveSchoolQueryable = await _leaveSchoolRepository.GetQueryableAsync();
            leaveSchoolQueryable = leaveSchoolQueryable.Where(x => x.StudentId == studentId);

            // Only the first leave record matched for the student is used.
            var leaveSchool = await _asyncExecuter.FirstOrDefaultAsync(leaveSchoolQueryable);

            var curStudent = await _studentRepository.GetWithNavigationPropertiesAsync(studentId);

            DateTime beginTime = DateTime.Now;

            string studentFullName = string.Empty;
            string termName = string.Empty;
            string serialNumber = string.Empty;

            if (curStudent != null)
            {
                // The start date falls back to the student record's creation time when there is no
                // check-in date. If the student is not found, name, term, serial number and remark
                // stay empty, and the start date is now.
                beginTime = curStudent.Student.CheckInDate != null ? curStudent.Student.CheckInDate.Value : curStudent.Student.CreationTime;
                studentFullName = curStudent.Student.FullName;
                if (curStudent.Term != null)
                {
                    termName = curStudent.Term.DisplayName;
                }

                serialNumber = curStudent.Student.SerialNumber;

                remark = curStudent.Student.Remark;
            }

            var checkOutTime = DateTime.Now;
            // Precedence for the checkout date is the leave record's checkout time, then
            // args.CheckOutDate, then now.
            if (leaveSchool != null)
            {
                checkOutTime = leaveSchool.CheckoutTime;
            }
            else
            {
                checkOutTime = args.CheckOutDate == null ? DateTime.Now : args.CheckOutDate.Value;
            }

            var issueDate = DateTime.Now.Date;
            // An IssueDate from the arguments is used as given, time part included; otherwise it
            // is today's date.
            issueDate = args.IssueDate == null ? DateTime.Now.Date : args.IssueDate.Value;

            var defaultLanguage = await _settingProvider.GetOrNullAsync(LocalizationSettingNames.DefaultLanguage);
            if (defaultLanguage == null)
            {
                defaultLanguage = "zh-Hans;zh-Hans";
            }

            string cultureName = "zh-Hans", uiCultureName = "zh-Hans";

            // The setting is read as "culture;uiCulture". For example, "en;en-GB" gives culture en
            // and UI culture en-GB. A value without ";" such as "en" leaves both at the zh-Hans
            // defaults. This culture affects the localized issue date below.
            var cultureArray = defaultLanguage.Split(";");
            if (cultureArray.Length > 1)
            {
                cultureName = defaultLanguage.Split(";")[0];
                uiCultureName = defaultLanguage.Split(";")[1];
            }

            CultureHelper.Use(cultureName, uiCultureName);

            var certificateDescription=string.Empty;
            var certificateDescriptionPlaceHolder=string.Empty;

            string certificateBackgroundImage = "certificate-of-completion-bg.png";
            // Graduation and the default case share the graduation template, with {0} the name,
            // {1}/{2} start year/month, {3}/{4} checkout year/month and {5} the term. Award and
            // Others both read the Award template with only {0}; Others differs only in its
            // background setting. An empty template leaves the description empty.
            switch (args.CertificateType)
            {
                case CertificateType.Graduation:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder,
                            studentFullName,
                            beginTime.Year.NumberToUpper(), beginTime.Month.MonthToUpper(),
                            checkOutTime.Year.NumberToUpper(), checkOutTime.Month.MonthToUpper(),
                            termName
                            );
                    }
                    break;
                case CertificateType.Award:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Award");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder, studentFullName);
                    }

                    break;
                case CertificateType.Others:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Award");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Others");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder, studentFullName);
                    }
                    break;

                default:
                    certificateDescriptionPlaceHolder = await _settingProvider.GetOrNullAsync("School.LeaveSchool.Description.CertificateDescriptionPlaceHolder.Graduation");
                    certificateBackgroundImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateBackgroundImage.Graduation");
                    if (!string.IsNullOrEmpty(certificateDescriptionPlaceHolder))
                    {
                        certificateDescription = string.Format(certificateDescriptionPlaceHolder,
                            studentFullName,
                            beginTime.Year.NumberToUpper(), beginTime.Month.MonthToUpper(),
                            checkOutTime.Year.NumberToUpper(), checkOutTime.Month.MonthToUpper(),
                            termName
                            );
                    }
                    break;
            }

            var stampImage = await _settingProvider.GetOrNullAsync("School.LeaveSchool.CertificateStampImage");

            if (!string.IsNullOrEmpty(certificateSerialNumberPlaceHolder) && !string.IsNullOrEmpty(serialNumber))
            {
                certificateSerialNumber = string.Format(certificateSerialNumberPlaceHolder, serialNumber);
            }

            // Background and stamp file names come from settings and are resolved under
            // ImagesFolder. The background is loaded once and disposed when the method ends.
            var certificatePath = Path.Combine(_appFolderOptions.ImagesFolder, certificateBackgroundImage);
            var stampPath = Path.Combine(_appFolderOptions.ImagesFolder, stampImage);
            using var img = Image.Load(certificatePath);
            Font font;
            string fontFile;


            var systemFont = SystemFonts.CreateFont("Microsoft YaHei", 11);
            var yaHeiFontFile = Path.Combine(this._appFolderOptions.FontsFolder, "msyh.ttc");

            // A first pick of system font and font file by certificate type; the fonts loaded from
            // file below can replace it.
            switch (args.CertificateType)
            {
                case CertificateType.Graduation:
                    font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                    fontFile = Path.Combine(this._appFolderOptions.FontsFolder, "msyh.ttc");
                    break;
                case CertificateType.Award:
                    font = SystemFonts.CreateFont("NSimSun", 12);
                    fontFile = Path.Combine(this._appFolderOptions.FontsFolder, "simsun.ttc");
                    break;
                case CertificateType.Others:
                    font = SystemFonts.CreateFont("NSimSun", 12);
                    fontFile = Path.Combine(this._appFolderOptions.FontsFolder, "simsun.ttc");
                    break;
                default:
                    font = SystemFonts.CreateFont("Microsoft YaHei", 11);
                    fontFile = Path.Combine(this._appFolderOptions.FontsFolder, "msyh.ttc");
                    break;
            }


            // Both the chosen file and msyh.ttc are loaded. If the msyh family is found, every
            // type switches to it at 11pt regular. Award then moves to its own family at 14pt bold
            // if that family is present. So Others ends up with the file-loaded msyh font when
            // available, not the system font picked above.
            var fontCollection = new FontCollection();
            fontCollection.AddCollection(fontFile);
            fontCollection.AddCollection(yaHeiFontFile);

            if (fontCollection.TryGet("Microsoft YaHei", out var msyhFamily))
            {
                font = msyhFamily.CreateFont(11f, FontStyle.Regular);
            }
            switch (args.CertificateType)
            {
                case CertificateType.Graduation:
                    break;
                case CertificateType.Award:
                    if (fontCollection.TryGet("NSimSun", out var nSimSunFamily))
                    {
                        font = nSimSunFamily.CreateFont(14f, FontStyle.Bold);
                    }
                    break;
                case CertificateType.Others:
                    break;
            }



            var fontColor = Color.FromRgb(0x02, 0x4E, 0x60);
            float padding = 500;
            bool wordWrap = true;
            // Award and Others draw in black with padding 470, while Graduation and the default
            // case keep the initial color and 500.
            switch (args.CertificateType)
            {
                case CertificateType.Graduation:
                    fontColor = Color.FromRgb(0x02, 0x4E, 0x60);
                    break;
                case CertificateType.Award:
                    fontColor = Color.Black;
                    padding = 470;
                    wordWrap = true;
                    break;
                case CertificateType.Others:
                    fontColor = Color.Black;
                    padding = 470;
                    break;
            }

            // The description is drawn on a clone, leaving img untouched; all later drawing
            // mutates the clone.
            using (Image waterMarkImg = img.Clone(ctx => ctx.ApplyScalingWaterMark(font, certificateDescription, fontColor, padding, wordWrap)))
            {
                switch (args.CertificateType)
                {
                    // Graduation adds only the issue date, formatted as yyyy-MM-dd, at 750.
                    case CertificateType.Graduation:
                        waterMarkImg.Mutate(ctx => ctx.ApplyScalingWaterMark(font,
                        issueDate.ToString("yyyy-MM-dd"), Color.Black, 750f,wordWrap:false));

                        break;
                    // Award adds the issuing authority when that setting is set, then the
                    // localized issue date and the serial number.
                    case CertificateType.Award:
                        if (!string.IsNullOrEmpty(certificateIssuingAuthority))
                        {
                            waterMarkImg.Mutate(ctx => ctx.ApplyIssuingAuthority(font,
                            certificateIssuingAuthority, Color.Black, 2700f));
                        }


                        // The localized date text takes year, month and day through the conversion
                        // helpers, in the culture chosen above.
                        var issueDateString = _localizer["XyearXmonthXday", 
                            issueDate.Year.NumberToUpper(), 
                            issueDate.Month.MonthToUpper(),
                            issueDate.Day.DayToUpper()];

                        waterMarkImg.Mutate(ctx => ctx.ApplyIssueDate(font,
                    issueDateString, Color.Black, 2700f));

                        // systemFont is not the one loaded from file, so the serial number keeps
                        // the system rendering.
                        waterMarkImg.Mutate(ctx => ctx.ApplyScalingWaterMark(systemFont,
                    certificateSerialNumber, Color.Black, 750f, wordWrap: false));
                        break;
                    case CertificateType.Others:
                        break;

                }

                // The stamp is applied to every type, after the text, so it is drawn on top.
                using (var stampImg = Image.Load(stampPath))
                {
                    waterMarkImg.Mutate(ctx => ctx.ApplyScalingWaterMarkImage(stampImg, 1000));
                }

                using (var stream = new MemoryStream())
                {
                    await waterMarkImg.SaveAsync(stream, new SixLabors.ImageSharp.Formats.Png.PngEncoder());
                    var bytes = stream.ToArray();

                    // Characters that are not allowed in Windows file names are replaced: slashes
                    // become '、' and the rest become a space. For example, "A/B:C" becomes "A、B
                    // C".
                    if (!String.IsNullOrWhiteSpace(studentFullName))
                    {
                        studentFullName = studentFullName.Replace('/', '、')
                            .Replace('\\', '、')
                            .Replace('*', ' ')
                            .Replace('>', ' ')
                            .Replace('<', ' ')
                            .Replace('?', ' ')
                            .Replace(':', ' ')
                            .Replace('"', ' ')
                            .Replace('|', ' ');
                    }

                    if (!String.IsNullOrWhiteSpace(remark))
                    {
                        remark = remark.Replace('/', '、')
                            .Replace('\\', '、')
                            .Replace('*', ' ')
                            .Replace('>', ' ')
                            .Replace('<', ' ')
                            .Replace('?', ' ')
                            .Replace(':', ' ')
                            .Replace('"', ' ')
                            .Replace('|', ' ');
                    }

// A millisecond timestamp keeps names distinct across renders. For example, name "A、B" with an
// empty remark gives "A、B--<timestamp>.png".
var certFileName =  $"{studentFullName}-{remark}-{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff")}.png";
                    var tenantId = args.TenantId == null ? "host" : args.TenantId.Value.ToString();
                    // Files go into a per-day subfolder of the batch folder, which ExecuteAsync
                    // later zips as a whole.
                    var folderPath = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{args.BatchName}/{DateTime.Now.Date.ToString("yyyy-MM-dd")}";
                    var certificatesFolder = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}";
                    EnsureInsideFolder(certificatesFolder, folderPath);

                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    var url = $"{_appFolderOptions.ImagesFolder}/certificates/{tenantId}/{args.BatchName}/{DateTime.Now.Date.ToString("yyyy-MM-dd")}/{certFileName}";
                    // The file path is checked too, since its name is built from the student's
                    // name and remark.
                    EnsureInsideFolder(certificatesFolder, url);
                    if (File.Exists(url))
                    {
                        //第二次生成时可以覆盖
                        File.Delete(url);
                    }
                    using (FileStream fs = File.Create(url))
                    {
                        await fs.WriteAsync(bytes, 0, bytes.Length);
                    }

                    // Remove comes first because GetOrAdd returns an existing entry without
                    // replacing it, so the Created false entry would otherwise remain. The new
                    // entry expires after 24 hours; once it is gone, ExecuteAsync finds no entry
                    // and skips the student.
                    _certificateCreatedCache.Remove(new CertificateCreatedCacheKey { StudentId= studentId, BatchName=args.BatchName });

                    _certificateCreatedCache.GetOrAdd(
                        new CertificateCreatedCacheKey { StudentId= studentId, BatchName=args.BatchName },
                        () => new CertificateCreatedCacheItem { StudentId = studentId, Created=true,BatchName=args.BatchName },
                        () => new DistributedCacheEntryOptions { AbsoluteExpiration = DateTimeOffset.Now.AddHours(24) } // 24 hours
                                            );
                }
            }
        }

    }

    /// <summary>
    /// Serialized into the job store under "create-certificates". CheckOutDate is used only when
    /// the student has no leave record, and IssueDate defaults to today.
    /// </summary>
    [Serializable]
    [BackgroundJobName("create-certificates")]
    public class CreateCertificatesJobArgs
    {
        public Nullable<Guid> TenantId { get; set; }

        public List<Guid> StudentIds { get; set; }

        public DateTime? CheckOutDate { get; set; }
        public DateTime? IssueDate { get; set; }

        /// <summary>
        /// Must be set by the object initializer; it names the batch folder, the zip archive and
        /// part of each cache key.
        /// </summary>
        public required string BatchName { get; set; }

        public CertificateType CertificateType { get; set;}
    }
}
