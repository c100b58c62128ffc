using System;
using System.Collections;

#pragma warning disable 1591

using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.UI.Core
{  
  /// <summary>
  /// Simple enumerator to walk the <see cref="ComboBoxExNetworks.NetworkCollection"/> collection class
  /// </summary>
  public class NetworkCollectionEnumerator : IEnumerator
  {
    #region Class Members
    /// <summary>
    /// Walks the owner's entries by index, yielding only networks.
    /// </summary>
    protected ComboBoxExNetworks.NetworkCollection m_networkCollection;
    /// <summary>
    /// -1 means before the first entry. Current is not valid until MoveNext has returned true.
    /// </summary>
    protected int m_currentIndex = -1;
    #endregion // Class Members

    #region Constructor
    /// <param name="networkCollection"></param>
    public NetworkCollectionEnumerator( ComboBoxExNetworks.NetworkCollection networkCollection )
    {
      if ( networkCollection == null )
      {
        throw new ArgumentNullException( "networkCollection" );
      }

      m_networkCollection = networkCollection;
    }//public NetworkCollectionEnumerator()
    #endregion // Constructor

    #region Class Properties
    public object Current
    {
      get
      {
        // Before the first MoveNext, or after it has returned false, the index is out of range and
        // the base collection throws.
        return this.m_networkCollection[ m_currentIndex ];
      }//get
    }//public object Current
    #endregion // Class Properties

    #region Public Methods
    /// <summary>
    /// Keeps attempting to grab the next network, if an index is null it moves past.
    /// </summary>
    /// <returns></returns>
    public bool MoveNext()
    {
      do 
      {
        // Skips text entries. E.g. [text, net A, text, net B]: MoveNext stops at 1, then at 3,
        // then reaches 4 and returns false.
        this.m_currentIndex++;
      } while (this.m_currentIndex < this.m_networkCollection.Count && this.m_networkCollection[ m_currentIndex ] == null);
      return this.m_currentIndex < this.m_networkCollection.Count;
    }//public bool MoveNext()

    public void Reset()
    {
      this.m_currentIndex = -1;
    }//public void Reset()
    #endregion // Public Methods
  }//NetworkCollectionEnumerator
}//namespace TorteMex.PPS.UI.Core

#pragma warning restore
