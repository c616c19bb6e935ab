/*
 * Boolean user parameter that stores its value and pushes it to the framework as text.
 * SetParameterValue casts the input to bool and formats it with ToString as "True" or "False". It
 * then sends that text with the definition and type as integers. For the Enabled definition it
 * first calls SetEnabled on the framework.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.VSS
{
	public class VssUserParameterBoolean : IVssUserParameter
	{
		private VssUserParameterType m_parameterType;
		private VssUserParameterDefinition m_parameterDefinition;
		private bool m_booleanValue;

		public VssUserParameterBoolean (VssUserParameterType parameterType, VssUserParameterDefinition parameterDefinition, bool initialValue)
		{
			m_parameterType = parameterType;
			m_parameterDefinition = parameterDefinition;
			m_booleanValue = initialValue;
		}

		public Type GetPropertyType()
		{
			return typeof(bool);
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
			return m_booleanValue;
		}

		public IEnumerable<Attribute> GetParameterAttributes()
		{
			return Enumerable.Empty<Attribute>();
		}

		public void SetParameterValue(string label, object value)
		{
			// A value that is not a bool makes this cast throw before anything is stored or sent.
			m_booleanValue = (bool)value;

			string parameterValue = m_booleanValue.ToString();
			// Enabled also switches the framework itself on or off before the parameter is sent.
			if (m_parameterDefinition == VssUserParameterDefinition.Enabled)
			{
				VoxSoundSystemFramework.SetEnabled(m_booleanValue);
			}

			VoxSoundSystemFramework.SetUserParameter((int)m_parameterDefinition, (int)m_parameterType, parameterValue);
		}
	}
}
