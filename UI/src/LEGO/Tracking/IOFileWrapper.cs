namespace LEGO.Tracking.Scripts.LEGOEducation.FileUtil
{
    /// <summary>
    /// The tracker's file access: the app's own IOFileWrapper, which already holds its members.
    /// </summary>
    public class IOFileWrapper : IOUtil.IOFileWrapper, Interfaces.IFileWrapper
    {
    }
}
