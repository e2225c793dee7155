/*
 * Platform hook that returns the external storage path as a string.
 */
namespace MovieTrailer.Model
{
    public interface IFileSystem
    {
        string GetExternalStorage();
    }
}
