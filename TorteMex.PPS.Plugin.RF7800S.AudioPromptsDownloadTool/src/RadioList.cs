using System;
using System.Collections;
using System.Collections.Generic;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// Class that defines the radio list that is used to keep track of 
    /// connected radios state and which radio is currently selected. Emits
    /// an event when the list has changed. Also knows the max number of 
    /// radios allowed in the list. Implementes IEnumerable to itineraing through the list.
    /// </summary>
    public class RadioList : IEnumerable<SPRRadio>
    {
        #region Fields
        /// <summary>
        /// Keeps insertion order; RadioManager.CurrentRadio treats the last entry as the newest.
        /// </summary>
        private List<SPRRadio> radioList;        
        
        /// <summary>
        /// This value is based on the number of slots in the 
        /// 7800 RC and the 7830 CCP.
        /// </summary>
        private const int MAXRADIOSALLOWED = 8;

        /// <summary>
        /// With a minimum of one, an empty list reads as TOO_FEW.
        /// </summary>
        private const int MINRADIOSREQUIRED = 1;
        #endregion
        #region Properties

        /// <summary>
        /// Gets the count of radios in the list.
        /// </summary>
        public int Count { get { return this.radioList.Count; } }

        /// <summary>
        /// Indexer for the list list
        /// </summary>
        /// <param name="index">The index </param>
        /// <returns>radio at the given index</returns>
        public SPRRadio this[int index] { get { return this.radioList[index]; } }

        /// <summary>
        /// Gets a value indicating how many radios are connected
        /// in relation to max and min requirements
        /// </summary>
        public RadioListValidity Validity
        {
            get
            {
                RadioListValidity validity = RadioListValidity.VALID;
                // TOO_FEW is checked first, though with a minimum of one and maximum of eight both
                // cannot hold at once.
                if (TooFewRadios())
                {
                    validity = RadioListValidity.TOO_FEW;
                }
                else if (TooManyRadios())
                {
                    validity = RadioListValidity.TOO_MANY;
                }

                return validity;
            }
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// RadioList constructor, creates a new radio manager list
        /// </summary>
        public RadioList()
        {
            this.radioList = new List<SPRRadio>();
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Add a radio to the list
        /// </summary>
        /// <param name="newRadio">Radio to be added</param>
        public void Add(SPRRadio newRadio)
        {
            // Duplicates are ignored, by SPRRadio equality, so adding the same radio twice leaves
            // the count unchanged.
            if (!this.radioList.Contains(newRadio))
            {
                this.radioList.Add(newRadio); 
            }
        }

        /// <summary>
        /// Remove a radio from the list
        /// </summary>
        /// <param name="radioToRemove">Radio to be removed</param>
        public void Remove(SPRRadio radioToRemove)
        {
            // Removing a radio that is not in the list does nothing.
            this.radioList.Remove(radioToRemove);
        }

        /// <summary>
        /// Returns true if radioList has the given item.
        /// </summary>
        /// <param name="item">radio to test for membership</param>
        /// <returns>True if radioList has the given item.</returns>
        public bool Contains(SPRRadio item)
        {                  
            return this.radioList.Contains(item); 
        }

        /// <summary>
        /// Gets the maximum number of radios that this list will hold.
        /// </summary>
        public int MaxRadiosAllowed { get { return MAXRADIOSALLOWED; } }

        /// <summary>
        /// Needed to implement the Ienumerable interface
        /// </summary>
        /// <returns>An enumerator to iterate over the user or radio list</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.radioList.GetEnumerator();
        }
        /// <summary>
        /// Needed to implement the Ienumerable interface
        /// </summary>
        /// <returns>An enumerator to iterate over the user or radio list</returns>
        public IEnumerator<SPRRadio> GetEnumerator()
        {
            return this.radioList.GetEnumerator();     
        }

        private bool TooFewRadios()
        {
            bool tooFew = false;
            if (this.radioList.Count < MINRADIOSREQUIRED)
            {
                tooFew = true;
            }
            return tooFew;
        }

        private bool TooManyRadios()
        {
            bool tooMany = false;
            // Add does not enforce the limit, so a ninth radio is stored and reported as TOO_MANY
            // rather than refused.
            if (this.radioList.Count > MAXRADIOSALLOWED)
            {
                tooMany = true;
            }
            return tooMany;
        }
        #endregion Methods
    }
}
