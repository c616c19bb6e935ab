namespace Ixtarex.VSS
{
    /// <summary>
    /// User parameter value types.
    /// </summary>
    public enum VssUserParameterType
    {
        /// <summary>
        /// String type.
        /// </summary>
        String,

        /// <summary>
        /// 32-bit float type.
        /// </summary>
        Float32,

        /// <summary>
        /// 32-bit unsigned integer type.
        /// </summary>
        Uint32,

        /// <summary>
        /// Boolean type.
        /// </summary>
        Boolean,
    }

    /// <summary>
    /// User parameter definitions.
    /// </summary>
    public enum VssUserParameterDefinition
    {
        /// <summary>
        /// The setup bank path for the engine.
        /// </summary>
        SetupBankPath = 1,

        /// <summary>
        /// The target platform for the engine.
        /// </summary>
        PlatformProfile = 2,

        /// <summary>
        /// The speed of sound value (in meters/millisecond) to be used when calculating Doppler pitch modulation and
        /// distance delay control.
        /// </summary>
        SpeedOfSoundMs = 3,

        /// <summary>
        /// The buffer duration (ms) of the device which will be used for the main engine output.
        /// </summary>
        DriverOutputBufferDurationMs = 4,

        /// <summary>
        /// The update thread period (ms) to be used when updating the engine.
        /// </summary>
        UpdateThreadPeriodMs = 5,

        /// <summary>
        /// The mixing sample rate (hz) of the device which will be used for the main engine output.
        /// </summary>
        MixingSampleRateHz = 6,

        /// <summary>
        /// Enables or disables the object.
        /// </summary>
        Enabled = 7,
    }
}
