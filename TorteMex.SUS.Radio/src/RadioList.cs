using System;
using System.Collections.Generic;


/** @brief Radio namespace **/
namespace  TorteMex.SUS.Radio
{
    /** @brief Manages a list of connected radios */
    public class RadioList : IEnumerable<SPRRadio>
    {
        /// The maximum allowed number of radios to be in the list 
        private const int   MaxRadiosAllowed = 1;
        /// The minimum allowed number of radios to be in the list
        private const int   MinRadiosAllowed = 1;

        /// The list of radios
        private List<SPRRadio> radioList;

        // ==================
        //    PROPERTIES
        // ==================
        
        /// The number of radios in the list
        public int Count
        {
            get
            {
                return this.radioList.Count;
            }
        }

        /// Retrieves a radio by index position in this list, 
        /// in contrast to looking it up by a client name key
        public SPRRadio this[int index]
        {
            get
            {
                return this.radioList[index];
            }
        }

        /// List status about the list of radios
        public RadioListValidity Validity
        {
            // Worked through: 0 radios gives TooFew, 1 gives Valid, and 2 or more give TooMany.
            // TooFew is checked first.
            get
            {
                RadioListValidity result = RadioListValidity.Valid;
                if (TooFewRadios())
                {
                    result = RadioListValidity.TooFew;
                }
                else
                if (TooManyRadios())
                {
                    result = RadioListValidity.TooMany;
                }
                return result;
            }
        }

        // ==================
        //    CONSTRUCTORS
        // ==================
        
        /// Constructor
        public RadioList()
        {
            this.radioList = new List<SPRRadio>();
        }

        // ==================
        //  PUBLIC METHODS
        // ==================
        
        /// Adds a radio to the list.  If identical radio is already in list, nothing happens
        public void Add(SPRRadio newRadio)
        {
            // Duplicates are found with Contains, so SPRRadio's equality decides what counts as
            // the same radio; an equal radio is ignored without error.
            if (!this.radioList.Contains(newRadio))
            {
                this.radioList.Add(newRadio);
            }
        }

        /// Removes a radio from the list
        public void Remove(SPRRadio radioToRemove)
        {
            // Removing a radio that is not in the list does nothing.
            this.radioList.Remove(radioToRemove);
        }

        /// Indicates whether the list contains the specified radio instance
        public bool Contains(SPRRadio item)
        {
            return this.radioList.Contains(item);
        }


        // ==================
        //   PRIVATE METHODS
        // ==================

        #region IEnumerable Members
        System.Collections.IEnumerator  System.Collections.IEnumerable.GetEnumerator()
        {
           // The cast is needed because List.GetEnumerator returns a struct enumerator, which must
           // be boxed to fit the non-generic interface.
           return (System.Collections.IEnumerator)radioList.GetEnumerator();
        }
        #endregion

        #region IEnumerable<Radio> Members
        public IEnumerator<SPRRadio> GetEnumerator()
        {
            return ((IEnumerable<SPRRadio>)this.radioList).GetEnumerator();
        }
        #endregion

        /// Checks to see if there are too few radios according to min spec
        private bool TooFewRadios()
        {
            return this.radioList.Count < MinRadiosAllowed;
        }

        /// Checks to see if there are too many radios according to max spec
        private bool TooManyRadios()
        {
            return this.radioList.Count > MaxRadiosAllowed;
        }
    } // End RadioList class
} // End TorteMex.SUS.Radio namespace
