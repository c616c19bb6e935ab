/*
 * Factory and name lookup for user parameters. CreateUserParameter chooses the wrapper class from
 * the parameter type. It parses the initial string with invariant culture for numeric types and
 * with bool.Parse for booleans. GetUserParameterName maps each known definition to its fixed vss_
 * key.
 */
using System.Globalization;

namespace Ixtarex.VSS
{
	public class VssUserParameterHelper
	{
		public static IVssUserParameter CreateUserParameter(VssUserParameterType parameterType,
															VssUserParameterDefinition parameterDefinition,
			                               					string initialValue)
		{
			IVssUserParameter newUserParameter = null;

			switch (parameterType)
			{
				case VssUserParameterType.String:
				{
					// SetupBankPath is the only string definition given the path wrapper, which
					// adds a file-name attribute.
					if (parameterDefinition == VssUserParameterDefinition.SetupBankPath)
					{
						newUserParameter = new VssUserParameterPath(parameterType, parameterDefinition, initialValue);
					}
					else
					{
						newUserParameter = new VssUserParameterString(parameterType, parameterDefinition, initialValue);
					}
					break;
				}

				case VssUserParameterType.Float32:
				case VssUserParameterType.Uint32:
				{
					// Uint32 values are also held as floats, e.g. "48000" parses to 48000f.
					// Malformed or null text throws here.
					var floatVal = float.Parse(initialValue, NumberFormatInfo.InvariantInfo);
					newUserParameter = new VssUserParameterFloat(parameterType, parameterDefinition, floatVal);
					break;
				}

				case VssUserParameterType.Boolean:
				{
					// bool.Parse accepts "true" or "false" in any letter case and throws on
					// anything else.
					var boolVal = bool.Parse(initialValue);
					newUserParameter = new VssUserParameterBoolean(parameterType, parameterDefinition, boolVal);
					break;
				}

                default: // Intentionally empty as no other actions are required here
                    break;
			}

			// Null for any parameter type not handled above.
			return newUserParameter;
		}

		public static string GetUserParameterName(VssUserParameterDefinition parameterDefinition)
		{
			switch (parameterDefinition)
			{
				case VssUserParameterDefinition.SetupBankPath: 				return "vss_setup_bank_path";
				case VssUserParameterDefinition.PlatformProfile: 			return "vss_platform_profile";
				case VssUserParameterDefinition.SpeedOfSoundMs: 			return "vss_speed_of_sound_m_s";
				case VssUserParameterDefinition.DriverOutputBufferDurationMs: return "vss_driver_output_buffer_duration_ms";
				case VssUserParameterDefinition.UpdateThreadPeriodMs: 		return "vss_update_thread_period_ms";
				case VssUserParameterDefinition.MixingSampleRateHz: 		return "vss_mixing_sample_rate_hz";
				case VssUserParameterDefinition.Enabled: 					return "vss_enabled";
                default: // Provided default return value to eliminate warning
				    // Any definition without a mapping gets an empty name.
				    return "";
			}
		}
	}
}
