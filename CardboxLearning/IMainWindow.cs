namespace CardboxLearning
{
    /// <summary>
    /// What MainViewModel calls on its window.
    /// </summary>
    public interface IMainWindow
    {
        /// <summary>
        /// Focuses the first enabled of the learning buttons.
        /// </summary>
        void FocusEnabledButton();

        /// <summary>
        /// Plays the sound file.
        /// </summary>
        void Play(string file);
    }
}
