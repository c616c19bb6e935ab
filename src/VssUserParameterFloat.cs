/*
 * Float user parameter, which the helper also uses for Uint32 parameters, that stores its value
 * and sends it to the framework as invariant-culture text. SetParameterValue accepts any input
 * Convert.ToSingle can handle, so the string "1.5" is parsed with '.' as the decimal separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Ixtarex.VSS
{
	public class VssUserParameterFloat : IVssUserParameter
	{
		private VssUserParameterType m_parameterType;
		private VssUserParameterDefinition m_parameterDefinition;
		private float m_floatValue;

		public VssUserParameterFloat (VssUserParameterType parameterType, VssUserParameterDefinition parameterDefinition, float initialValue)
		{
			m_parameterType = parameterType;
			m_parameterDefinition = parameterDefinition;
			m_floatValue = initialValue;
		}

		public Type GetPropertyType()
		{
			return typeof(float);
		}

		public VssUserParameterType GetParameterType()
		{
			return m_parameterType;
		}

		public VssUserParameterDefinition GetParameterDefinition()
		{
			return m_parameterDefinition;
		}

		public object GetParameterValue()
		{
			return m_floatValue;
		}

		public IEnumerable<Attribute> GetParameterAttributes()
		{
			return Enumerable.Empty<Attribute>();
		}

		public void SetParameterValue(string label, object value)
		{
			// If conversion throws, nothing is stored or sent, and the exception does not reach
			// the caller.
			try
			{
				m_floatValue = Convert.ToSingle(value, NumberFormatInfo.InvariantInfo);
				// Invariant formatting: 0.25f becomes "0.25" whatever the current culture is.
				string parameterValue = m_floatValue.ToString(NumberFormatInfo.InvariantInfo);
				VoxSoundSystemFramework.SetUserParameter((int)m_parameterDefinition, (int)m_parameterType, parameterValue);
			}
			catch (Exception)
			{
			}
		}
	}
}
