/*
 * String user parameter for file paths that stores its value and sends it to the framework
 * unchanged. Unlike the other wrappers, it exposes a FileNameAttribute matching all files. The
 * attribute list is built once in the constructor and returned by GetParameterAttributes.
 */
using System;
using System.Collections.Generic;
using Ixtarex.Util;

namespace Ixtarex.VSS
{
	public class VssUserParameterPath : IVssUserParameter
	{
		private VssUserParameterType m_parameterType;
		private VssUserParameterDefinition m_parameterDefinition;
		private string m_pathValue;
		private List<FileNameAttribute> m_parameterAttributesList;

		public VssUserParameterPath (VssUserParameterType parameterType, VssUserParameterDefinition parameterDefinition, string initialValue)
		{
			m_parameterType = parameterType;
			m_parameterDefinition = parameterDefinition;
			m_pathValue = initialValue;

			m_parameterAttributesList = new List<FileNameAttribute>();
			// The only filter is labelled "All" with pattern "*.*".
			m_parameterAttributesList.Add(new FileNameAttribute("All", "*.*"));
		}

		public Type GetPropertyType()
		{
			return typeof(string);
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
			return m_pathValue;
		}

		public IEnumerable<Attribute> GetParameterAttributes()
		{
			// Returns the same list instance on every call.
			return m_parameterAttributesList;
		}

		public void SetParameterValue(string label, object value)
		{
			string parameterValue = (string)value;

			// Null or empty input is ignored: the previous path is kept and nothing is sent. A
			// non-string value makes the cast above throw.
			if (!string.IsNullOrEmpty(parameterValue))
			{
				m_pathValue = parameterValue;
				VoxSoundSystemFramework.SetUserParameter((int)m_parameterDefinition, (int)m_parameterType, m_pathValue);
			}
		}
	}
}
