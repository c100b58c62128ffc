using System;
using System.Collections.Generic;
using System.Linq;

namespace TorteMex.PPS.Core
{
    /// <summary>
    /// A base implementation of the EnumConverter
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EnumConverter<T> : TorteMex.PPS.Core.Contracts.IEnumConverter<T>
    {
        /// <summary>
        /// A dictionary of T value and string 
        /// </summary>
        protected static readonly Dictionary<T, string> s_values = new Dictionary<T, string>();

        /// <summary>
        /// Constructor
        /// </summary>
        protected EnumConverter()
        {
        }

        /// <summary>
        /// Converts a T to a string
        /// </summary>
        /// <param name="value">value to convert to string</param>
        /// <returns>converted string</returns>
        public static string ToString(T value)
        {
            // The lookup table is static and shared by every converter built on the same T, and it
            // starts empty, so any value not registered first makes this throw.
            if (!s_values.ContainsKey(value))
            {
                throw new ArgumentException();
            }
            return s_values[value];
        }

        /// <summary>
        /// Converts a string to T 
        /// </summary>
        /// <param name="s">string to convert to a T</param>
        /// <returns>T type value converted from a string</returns>
        public static T FromString(string s)
        {
            // The search is linear over the registered strings and matches case-sensitively, and
            // the first key whose text matches wins.
            T result = default(T);
            bool bFound = false;
            foreach (T key in s_values.Keys)
            {
                if (s_values[key] == s)
                {
                    result = key;
                    bFound = true;
                    break;
                }
            }
            // An unregistered string throws rather than returning default(T), so the default value
            // is never returned silently.
            if (!bFound)
            {
                throw new ArgumentException();
            }
            return result;
        }
    }
}
