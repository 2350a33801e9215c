namespace Zaltavan.School.Students.BackgroundJobs;

/// <summary>
/// Folders of the certificate background and stamp images and of the fonts.
/// </summary>
public class AppFolderOptions
{
    public string ImagesFolder { get; set; }
    public string FontsFolder { get; set; }
}
