using System;
using System.Collections.Generic;

namespace Ixtarex.VSS
{
	public enum VssUserParameterDefinition
	{
		SetupBankPath = 0,
		PlatformProfile,
		SpeedOfSoundMs,
		DriverOutputBufferDurationMs,
		UpdateThreadPeriodMs,
		MixingSampleRateHz,
		Enabled
	}

	public enum VssUserParameterType
	{
		Uint32 = 0,
		String,
		Float32,
		Boolean
	}

	public interface IVssUserParameter
	{
		Type GetPropertyType();
		VssUserParameterType GetParameterType();
		VssUserParameterDefinition GetParameterDefinition();
		object GetParameterValue();
		IEnumerable<Attribute> GetParameterAttributes();
		void SetParameterValue(string label, object value);
	}
}
