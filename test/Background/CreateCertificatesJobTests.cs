/*
 * Runs the certificate job end to end through the Quartz background job manager, then checks the
 * files it wrote under the images folder and the distributed cache entries. The theory seeds two
 * students but adds a cache entry for only one (student, batch) pair. It expects a single PNG for
 * that student, a zip beside the batch folder holding it, and that entry flagged Created, while
 * the other student gets no entry at all. The second test passes a batch name that climbs out of
 * the tenant's certificates folder and expects nothing written and the entry left unflagged.
 * RunAsync turns the enqueue result into a job key and polls the scheduler until the job has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Quartz;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Volo.Abp.BackgroundJobs.Quartz;
using Volo.Abp.Caching;
using Xunit;
using Zaltavan.School.Students;
using Zaltavan.School.Students.BackgroundJobs;
using static Zaltavan.School.SchoolFixture;

namespace Zaltavan.School.Background;

[Collection(SchoolCollection.Name)]
public class CreateCertificatesJobTests
{
    private readonly SchoolFixture _fixture;
    private readonly IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> _cache;
    private readonly string _imagesFolder;

    public CreateCertificatesJobTests(SchoolFixture fixture)
    {
        _fixture = fixture;
        _cache = fixture.Get<IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey>>();
        _imagesFolder = fixture.Get<IOptions<AppFolderOptions>>().Value.ImagesFolder;
    }

    [Theory]
    [InlineData(CertificateType.Graduation)]
    [InlineData(CertificateType.Award)]
    [InlineData(CertificateType.Others)]
    public async Task Job_draws_a_certificate_per_waiting_student_zips_the_batch_and_marks_it_created(CertificateType type)
    {
        var tenantId = Guid.NewGuid();
        var batch = "batch-" + type;
        Student drawn = null, skipped = null;
        await _fixture.SeedAsync(tenantId, () => new object[]
            { drawn = NewStudent("张小明", checkInDate: new DateTime(2023, 9, 1), serialNumber: "2024-0017"), skipped = NewStudent("李小红") });
        _cache.GetOrAdd(Key(drawn.Id, batch), () => new CertificateCreatedCacheItem { StudentId = drawn.Id, BatchName = batch });

        await RunAsync(new CreateCertificatesJobArgs
        {
            TenantId = tenantId, StudentIds = new List<Guid> { drawn.Id, skipped.Id }, BatchName = batch, CertificateType = type,
            CheckOutDate = new DateTime(2024, 7, 15), IssueDate = new DateTime(2024, 7, 20)
        });

        var batchFolder = Path.Combine(_imagesFolder, "certificates", tenantId.ToString(), batch);
        var png = Assert.Single(Directory.GetFiles(batchFolder, "*.png", SearchOption.AllDirectories));
        Assert.StartsWith("张小明-", Path.GetFileName(png));
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Path.GetFileName(Path.GetDirectoryName(png)));
        using (var image = Image.Load<Rgba32>(png))
        {
            Assert.Equal((3508, 2480), (image.Width, image.Height));
            // More than 10000 dark pixels shows that text or artwork was actually drawn, not just
            // an empty canvas of the right size.
            Assert.True(CountInk(image) > 10000);
        }
        // The zip sits next to the batch folder (same path plus ".zip"), and its single entry must
        // end with the PNG's file name.
        using (var zip = ZipFile.OpenRead(batchFolder + ".zip"))
            Assert.EndsWith(Path.GetFileName(png), Assert.Single(zip.Entries).FullName);
        Assert.True(_cache.Get(Key(drawn.Id, batch)).Created);
        Assert.Null(_cache.Get(Key(skipped.Id, batch)));
    }

    [Fact]
    public async Task Job_rejects_a_batch_name_outside_the_certificates_folder()
    {
        var tenantId = Guid.NewGuid();
        Student student = null;
        var batch = "../escaped-" + tenantId.ToString("N");
        await _fixture.SeedAsync(tenantId, () => new object[] { student = NewStudent("王小刚") });
        _cache.GetOrAdd(Key(student.Id, batch), () => new CertificateCreatedCacheItem { StudentId = student.Id, BatchName = batch });

        await RunAsync(new CreateCertificatesJobArgs { TenantId = tenantId, StudentIds = new List<Guid> { student.Id }, BatchName = batch });

        // GetFullPath resolves the "..", so both checks look at the place the job would have
        // written to had it followed the name as given.
        var escaped = Path.GetFullPath(Path.Combine(_imagesFolder, "certificates", tenantId.ToString(), batch));
        Assert.False(Directory.Exists(escaped));
        Assert.False(File.Exists(escaped + ".zip"));
        // The entry still exists but is not marked Created, so the job stopped before marking this
        // student.
        Assert.False(_cache.Get(Key(student.Id, batch)).Created);
    }

    private static CertificateCreatedCacheKey Key(Guid studentId, string batch) => new() { StudentId = studentId, BatchName = batch };

    /// <summary>Enqueues the job as the application layer does and waits (at most 30 s) until the scheduler has run it.</summary>
    private async Task RunAsync(CreateCertificatesJobArgs args)
    {
        var key = await _fixture.Get<QuartzBackgroundJobManager>().EnqueueAsync(args);
        // The enqueue result is split at its last dot: the part after it is the job name and the
        // part before it is the group, so "g.x.y" gives name "y" in group "g.x".
        var jobKey = new JobKey(key[(key.LastIndexOf('.') + 1)..], key[..key.LastIndexOf('.')]);
        // A job counts as running while the scheduler still stores it or lists it among the
        // executing jobs. PollAsync stops after 30 s either way, so a job that never ends makes
        // the assertions fail instead of hanging the test.
        await BackgroundData.PollAsync(async () => await _fixture.Scheduler.CheckExists(jobKey)
            || (await _fixture.Scheduler.GetCurrentlyExecutingJobs()).Any(j => j.JobDetail.Key.Equals(jobKey)), running => !running);
    }

    /// <summary>
    /// A pixel counts as ink when R+G+B is below 384, about a mid-grey average of 128 per channel.
    /// Black (0) counts, while white (765) and (128,128,128) at exactly 384 do not.
    /// </summary>
    private static int CountInk(Image<Rgba32> image)
    {
        var ink = 0;
        image.ProcessPixelRows(rows =>
        {
            for (var y = 0; y < rows.Height; y++)
                foreach (var pixel in rows.GetRowSpan(y))
                    if (pixel.R + pixel.G + pixel.B < 384) ink++;
        });
        return ink;
    }
}
