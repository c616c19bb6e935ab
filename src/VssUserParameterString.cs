/*
 * String user parameter that stores the value it is given and sends it to the framework. For the
 * PlatformProfile definition, a value found in the framework's label-to-GUID table is sent as the
 * mapped GUID. The stored value stays the label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.VSS
{
    public class VssUserParameterString : IVssUserParameter
    {
        private VssUserParameterType m_parameterType;
        private VssUserParameterDefinition m_parameterDefinition;
        private string m_stringValue;

        public VssUserParameterString (VssUserParameterType parameterType, VssUserParameterDefinition parameterDefinition, string initialValue)
        {
            m_parameterType = parameterType;
            m_parameterDefinition = parameterDefinition;
            m_stringValue = initialValue;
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
            // Returns the value as given, not the translated GUID.
            return m_stringValue;
        }

        public IEnumerable<Attribute> GetParameterAttributes()
        {
            return Enumerable.Empty<Attribute>();
        }

        public void SetParameterValue(string label, object value)
        {
            string parameterValue = (string)value;

            // Null or empty input leaves the stored value unchanged and sends nothing.
            if (!string.IsNullOrEmpty(parameterValue))
            {
                m_stringValue = parameterValue;
                string internalParam;
                // A profile label present in the table is translated. A label missing from the
                // table, or any value for another definition, is sent as given.
                if (m_parameterDefinition == VssUserParameterDefinition.PlatformProfile &&
                    VoxSoundSystemFramework.platformProfilesLabeltoGUID.ContainsKey(parameterValue))
                    internalParam = VoxSoundSystemFramework.platformProfilesLabeltoGUID[parameterValue];
                else
                    internalParam = parameterValue;
                VoxSoundSystemFramework.SetUserParameter((int)m_parameterDefinition, (int)m_parameterType, internalParam);
            }
        }
    }
}
