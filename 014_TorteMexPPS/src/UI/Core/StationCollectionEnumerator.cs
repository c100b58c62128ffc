/*
 * Enumerates the stations of a ComboBoxExStations.StationCollection, skipping text entries, which
 * its indexer returns as null. It reads the live collection at every step, not a copy, so changes
 * made during enumeration show up in what it returns.
 */
using System;
using System.Collections.Generic;

using TorteMex.PPS.CPA.Contracts;


////////////////////////////////////////////////////////////////////////////////
namespace TorteMex.PPS.UI.Core
////////////////////////////////////////////////////////////////////////////////
{
    ////////////////////////////////////////////////////////////////////////////
    public class StationCollectionEnumerator : System.Collections.IEnumerator
    ////////////////////////////////////////////////////////////////////////////
    {
        ////////////////////////////////////////////////////////////////////////
        public StationCollectionEnumerator( ComboBoxExStations.StationCollection stationCollection )
        ////////////////////////////////////////////////////////////////////////
        {
            if( stationCollection == null )
            {
                throw new ArgumentNullException( "stationCollection" );
            }

            m_stationCollection = stationCollection;
        }

        ////////////////////////////////////////////////////////////////////////
        public object Current
        ////////////////////////////////////////////////////////////////////////
        {
            get
            {
                // Valid only after MoveNext has returned true; at -1 or at Count the index is
                // outside the list.
                return m_stationCollection[m_currentIndex];
            }
        }

        ////////////////////////////////////////////////////////////////////////
        public bool MoveNext()
        ////////////////////////////////////////////////////////////////////////
        {
            //skip any sub headers.
            do
            {
                // Advances at least one step, then keeps going past null entries. Example: text,
                // station A, text, station B yields A, then B.
                m_currentIndex++;
            } while( ( m_currentIndex < m_stationCollection.Count )
                     && ( m_stationCollection[m_currentIndex] == null ) );

            // Returns false once past the end; later calls step further and also return false.
            return ( m_currentIndex < m_stationCollection.Count );
        }

        ////////////////////////////////////////////////////////////////////////
        public void Reset()
        ////////////////////////////////////////////////////////////////////////
        {
            // Goes back to before the first entry, the state a new enumerator starts in.
            m_currentIndex = -1;
        }

        protected ComboBoxExStations.StationCollection m_stationCollection;
        protected int m_currentIndex = -1;
    }
}
