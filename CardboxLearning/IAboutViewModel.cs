/*
 * Exposes a version string and a window object for an about view.
 */
namespace CardboxLearning
{
    public interface IAboutViewModel
    {
        string Version { get; }
        object Window { get; }
    }
}
