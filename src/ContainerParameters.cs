namespace Ixtarex.VSS
{
    /// <summary>
    /// Container parameter types.
    /// </summary>
    public enum ContainerParameters : long
    {
        /// <summary>
        /// The playback duration, in milliseconds, elapsed since the container has started.
        /// </summary>
        ElapsedPlaybackDuration = 1L,
    }
}
