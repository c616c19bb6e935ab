using System;
using System.Collections.Generic;

namespace Ixtarex.VSS
{
    /// <summary>
    /// User parameter configurability interface.
    /// </summary>
    public interface IVssUserParameter
    {
        /// <summary>
        /// Get the managed type of the parameter property.
        /// </summary>
        /// <returns>Parameter property type.</returns>
        Type GetPropertyType();

        /// <summary>
        /// Get the type of the parameter.
        /// </summary>
        /// <returns>Parameter type.</returns>
        VssUserParameterType GetParameterType();

        /// <summary>
        /// Get the definition of the parameter.
        /// </summary>
        /// <returns>Parameter definition.</returns>
        VssUserParameterDefinition GetParameterDefinition();

        /// <summary>
        /// Get the runtime value of the parameter.
        /// </summary>
        /// <returns>Parameter value.</returns>
        object GetParameterValue();

        /// <summary>
        /// Get the attributes applied to the parameter.
        /// </summary>
        /// <returns>Parameter attributes.</returns>
        IEnumerable<Attribute> GetParameterAttributes();

        /// <summary>
        /// Set the value of the parameter.
        /// </summary>
        /// <param name="label">Parameter label.</param>
        /// <param name="value">Parameter value.</param>
        void SetParameterValue(string label, object value);
    }
}
