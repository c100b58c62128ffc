using System;
using System.Diagnostics.CodeAnalysis;

namespace TorteMex.PPS.Core.Contracts
{
    /// <summary>
    /// Interface for custom attribute for adding settings validation to and edit box.
    /// </summary>
    public interface IPropertyValidatorAttribute
    {
        /// <summary>
        /// This method will peform validation and then return true or false.  If the method returns
        /// false then the ex will have an exception with an error message.
        /// </summary>
        /// <param name="value">value to validate.</param>
        /// <param name="ex">exception with error message is validation fails.</param>
        /// <returns>true if valid, false otherwise.</returns>
        bool Validate(object value, out Exception ex, params object[] args);
    }
}
