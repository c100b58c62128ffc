/*
 * Tracks a set of names and reports, through isOK and testName, whether a name is already taken.
 * Names are stored as keys of a StringDictionary, which compares keys case-insensitively, so
 * "Pump" and "pump" count as the same name. addUniqueName and removeUniqueName ignore empty names
 * and silently skip names already present or absent. Two validators are equal when they hold the
 * same set of names, and GetHashCode is order-independent to match.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;

namespace TorteMex.PPS.Utility
{
    /// <summary>
    /// Maintains unique name information.  This class is a NAME_VALID NameValidator interface
    /// The validator confirms added names are unique.
    /// </summary>
    [Serializable]
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class UniqueNameValidator : INameValidator
    {
        /// <summary>
        /// The names are the keys; every value added here is null.
        /// </summary>
        protected StringDictionary uniqueNames;

        public UniqueNameValidator()
        {
            uniqueNames = new StringDictionary();
        }
        /// <summary>
        /// Returns a new empty validator; the names already added to this one are not carried over.
        /// </summary>
        public override INameValidator clone()
        {
            return new UniqueNameValidator();
        }

        // true if the name is Ok
        public override bool isOK(string name)
        {
            // StringDictionary.ContainsKey throws ArgumentNullException for a null name, here and
            // in testName.
            return !uniqueNames.ContainsKey(name);
        }

        //!> indicates whether the name is OK or a duplicate.
        public virtual NAME_VALID_ENUM testName(string name)
        {
            NAME_VALID_ENUM retValue = NAME_VALID_ENUM.NAME_OK;
            if (uniqueNames.ContainsKey(name))
            {
                retValue = NAME_VALID_ENUM.NAME_DUPLICATE;
            }
            return retValue;
        }

        public virtual void addUniqueName(String name)
        {
            // An empty name is never stored, and a null name throws at name.Length.
            if (name.Length != 0)
            {
                // add the name to the list (if it isn't there)
                if (!uniqueNames.ContainsKey(name))
                {
                    uniqueNames.Add(name,null);
                }
            }
        }
        public virtual void removeUniqueName(String name)
        { 
            if (name.Length != 0)
            {
                // remove the name from the list (if it is there)
                if (uniqueNames.ContainsKey(name))
                {
                    uniqueNames.Remove(name);
                }
            }
        }

        // The number of unique names added to the validator.
        public virtual uint size()
        {
            // Count can't be negative, so the cast to uint keeps its value.
            return (uint)uniqueNames.Count;
        }

        public static bool operator ==(UniqueNameValidator lhs, UniqueNameValidator rhs)
        {
            if (Object.ReferenceEquals(lhs, rhs)) return true;
            // Casting to object keeps these null tests from calling this operator recursively.
            if ((object)lhs == null || (object)rhs == null) return false;    
            bool retValue = false;
            // With equal counts and unique keys, finding every lhs name in rhs proves the sets
            // match. For {a,b} against {a,c} the counts are equal, but b is missing from rhs, so
            // the loop stops with false. Different counts return false without looping.
            if (lhs.uniqueNames.Count == rhs.uniqueNames.Count)
            {
                if (lhs.uniqueNames.Count == 0)
                {
                    retValue = true;
                }
                else
                {
                    IEnumerator valuePairEnumerator = lhs.uniqueNames.GetEnumerator();
                    while (valuePairEnumerator.MoveNext())
                    { 
                        
                        // The enumerator yields boxed DictionaryEntry items, so the key is unboxed
                        // and turned into a string before the lookup in rhs.
                        if(!rhs.uniqueNames.ContainsKey(((System.Collections.DictionaryEntry)valuePairEnumerator.Current).Key.ToString()))
                        {
                            retValue = false;
                            break;
                        }
                        else
                        {
                            retValue = true;
                        }
                    }
                }
            }
            return retValue;
        }

        public static bool operator !=(UniqueNameValidator lhs, UniqueNameValidator rhs)
        {
            return (!(lhs==rhs));
        }

        #region System.Object Overloads

        public override bool Equals(Object rhsObj)
        {
            return UniqueNameValidator.Equals(this, rhsObj);
        }

        public static bool Equals(Object lhsObj, Object rhsObj)
        {
            bool isEqual = true;
            UniqueNameValidator lhs = lhsObj as UniqueNameValidator;
            UniqueNameValidator rhs = rhsObj as UniqueNameValidator;

            // Both arguments go through the == operator above after the as-casts, so an argument
            // that isn't a UniqueNameValidator arrives there as null.
            isEqual = (lhs == rhs);
            return isEqual;
        }

        public override int GetHashCode()
        {
            // XOR of the key hashes doesn't depend on enumeration order, so validators equal under
            // == produce the same hash; an empty validator hashes to 0.
            int hash = 0;
            IEnumerator valuePairEnumerator = uniqueNames.GetEnumerator();
            while (valuePairEnumerator.MoveNext())
            {
                hash = hash ^ ((System.Collections.DictionaryEntry)valuePairEnumerator.Current).Key.GetHashCode();
            }
            return hash;
        }

        #endregion

        #region Copy Constructor

        /// <summary>
        /// Creates a copy that shares the other validator's name list.
        /// </summary>
        protected UniqueNameValidator(UniqueNameValidator other)
        {
            uniqueNames = other.uniqueNames;
        }
        #endregion
    }
}
