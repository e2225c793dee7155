/*
 * Platform hook that shuts the app down; CheckVersion calls it through DependencyService.
 */
namespace MovieTrailer.Services
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
