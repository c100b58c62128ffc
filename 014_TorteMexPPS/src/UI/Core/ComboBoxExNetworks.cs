using System;
using System.Collections;
using System.Windows.Forms;
 
#pragma warning disable 1591

using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.UI.Core
{
  /// <summary>
  /// A class to enhance the default ComboBox
  /// </summary>
  public class ComboBoxExNetworks : ComboBoxEx
  {

    #region Class Members
    protected NetworkCollection m_items;
    protected static System.Windows.Forms.ImageList s_imageList;
    #endregion // Class Members

    #region Constructor
    /// <summary>
    /// One image list, at 8-bit colour depth, is shared by every instance.
    /// </summary>
    static ComboBoxExNetworks()
    {      
      s_imageList = new ImageList();
      s_imageList.ColorDepth = ColorDepth.Depth8Bit;
    }//static ComboBoxExNetworks()

    public static ImageList NetworkImageList
    {
      get
      {
        return s_imageList;
      }//get
    }//public static ImageList NetworkImageList

    public ComboBoxExNetworks()
    {
      m_items = new NetworkCollection( this );
      // All instances share s_imageList, so images added via NetworkImageList appear in every
      // network combo box.
      this.ImageList = s_imageList;
    }//public ComboBoxExNetworks()
    #endregion  // Constructor

    #region Class Properties
    /// <summary>
    /// Hides ComboBox.Items. Code holding a ComboBox reference still reaches the underlying
    /// ComboBoxExItem list.
    /// </summary>
    public new NetworkCollection Items
    {
      get
      {
        return m_items;
      }
    }
    #endregion // Class Properties

    #region Public Methods
    /// <summary>
    /// Returns the assoicated INetwork based on the selected item in the list
    /// </summary>
    new public INetwork SelectedItem
    {
      get
      {
        return (this.SelectedValue);        
      }//get
    }//public INetwork SelectedItem

    /// <summary>
    /// Returns or selects an item in the list based on
    /// a matching value
    /// </summary>
    new public INetwork SelectedValue
    {
      get
      {
        INetwork node = null;

        // get the combolistItem from the base class
        ComboBoxExItem ditem = (ComboBoxExItem)base.SelectedValue;

        // Assumes every entry is a ComboBoxExItem, which holds while items are only added through
        // Items; any other entry throws InvalidCastException.
        if (ditem != null)
        {
          // Text entries have a null Tag, so they yield null here.
          node = (INetwork)ditem.Tag;
        }//if ditem != null

        return node;
      }//get
      set
      {
        // find a match based on INetwork-Name
        int foundIndex = -1;
        if (value != null)
        {
          for( int x=0; x<this.Items.Count; x++ )
          {
            ComboBoxExItem dItem = (ComboBoxExItem)base.Items[x];
            // Networks match by reference. Text entries never match because value is non-null
            // here.
            if (dItem.Tag == value)
            {
              foundIndex = x;
              break;
            }//if match
          }//for each node in list
        }//if value != null
        
        // set the selected index
        this.SelectedIndex = foundIndex;
      }//set
    }//public new INetwork SelectedValue

    /// <summary>
    /// Returns or selects an item in the list based on
    /// a matching text
    /// </summary>
    public string SelectedText
    {
      get
      {
        string selText = null;

        // get the combolistItem from the base class
        ComboBoxExItem ditem = (ComboBoxExItem)base.SelectedValue;

        if (ditem != null)
        {
          // Only text entries count; with a network selected this returns null.
          if (ditem.Tag == null)
          {
            selText = ditem.Text;
          }//if
        }//if ditem != null

        return selText;
      }
      set
      {
        // find a match based on text
        int foundIndex = -1;
        // Null or unmatched text clears the selection.
        if (value != null)
        {
          for( int x=0; x<this.Items.Count; x++ )
          {
            ComboBoxExItem dItem = (ComboBoxExItem)base.Items[x];
            if ((dItem.Tag == null) && (dItem.Text == value))
            {
              foundIndex = x;
              break;
            }//if match
          }//for each node in list
        }//if value != null
        
        // set the selected index
        this.SelectedIndex = foundIndex;
      }//set
    }//public string SelectedText

    /// <summary>
    /// At most one of IsTextSelected and IsINetworkSelected is true; both are false with nothing
    /// selected.
    /// </summary>
    public bool IsTextSelected
    {
      get
      {
        return ( SelectedText == null ? false : true );
      }
    }//public bool IsTextSelected

    public bool IsINetworkSelected
    {
      get
      {
        return ( SelectedValue == null ? false : true );
      }
    }//public bool IsINetworkSelected

    #endregion // Public Methods

    #region Protected Properties
    /// <summary>
    /// Gives NetworkCollection access to the real item list, which Items hides.
    /// </summary>
    protected ObjectCollection BaseItems
    {
      get
      {
        return base.Items;
      }
    }
    #endregion // Protected Properties

    public static int GetImageIndex( INetwork network )
    {
      int imageIndex = -1;
      return (imageIndex);
    }//public static int GetImageIndex

    /// <param name="networkDisplayName"></param>
    /// <returns></returns>
    public static int GetImageIndex( string networkDisplayName )
    {
      int imageIndex = -1;
      return imageIndex;
    }//public static int GetImageIndex

    #region Inner Classes
    /// <summary>
    /// Container class to manage the list objects for this custom combobox class.
    /// </summary>
    public class NetworkCollection : IEnumerable
    {
      #region Class Members
      protected ComboBoxExNetworks m_owner;
      #endregion // Class Members

      #region Constructor
      /// <summary>
      /// Every operation goes through the owner's item list, so the owner is required.
      /// </summary>
      public NetworkCollection( ComboBoxExNetworks owner )
      {
        if ( owner == null )
        {
          throw new ArgumentNullException( "owner" );
        }//if null

        m_owner = owner;
      }//public NetworkCollection()
      #endregion // Constructor

      #region Class Properties
      /// <summary>
      /// Counts text entries as well as networks.
      /// </summary>
      public int Count
      {
        get
        {
          return m_owner.BaseItems.Count;
        }//get
      }//public int Count
      #endregion // Class Properties

      #region Public Methods
      public int Add( INetwork network )
      {
        if ( network == null )
        {
          throw new ArgumentNullException( "network" );
        }//if null

        // The icon comes from the network's preset. A preset that does not implement IDisplayable
        // throws InvalidCastException.
        ComboBoxExItem item = new ComboBoxExItem( network.Name, network, ((IDisplayable)network.Preset).Icon );
    
        return m_owner.BaseItems.Add( item );
      }//public int Add()
          
      /// <summary>
      /// Adds text to the list, setting the tag to null
      /// </summary>
      /// <param name="text"></param>
      /// <returns></returns>
      public int Add( string text ) 
      {
        return Add( text, -1 );
      }//public int Add()

      #region  image helpers

      /// <summary>
      /// A null Tag is what marks a plain text entry as distinct from a network everywhere in this
      /// control.
      /// </summary>
      public int Add(string text, int imageIndex)
      {
        if ( text == null )
        {
          throw new ArgumentNullException( "text" );
        }//if null

        ComboBoxExItem item = new ComboBoxExItem( text, null, imageIndex );
        return m_owner.BaseItems.Add( item );
      }//public int Add()
      #endregion // exposing image interfaces

      public void AddRange( INetwork[] networks )
      {
        if ( networks == null )
        {
          throw new ArgumentNullException( "networks" );
        }

        foreach( INetwork network in networks )
        {
          Add( network );
        }//foreach              
      }//public void AddRange()

      public void AddRange( string[] texts )
      {
        if ( texts == null )
        {
          throw new ArgumentNullException( "texts" );
        }

        foreach( string text in texts )
        {
          Add( text );
        }//foreach              
      }//public void AddRange()

      public void Clear()
      {
        this.m_owner.BaseItems.Clear();
      }//public void Clear()

      public IEnumerator GetEnumerator()
      {
        // Enumeration yields networks only; text entries are skipped.
        return new NetworkCollectionEnumerator( this );
      }//public IEnumerator GetEnumerator()

      public int IndexOf( INetwork network )
      {
        if ( network == null )
        {
          throw new ArgumentNullException( "network" );
        }//if null

        int retIndex = -1;

        for ( int x = 0; x<m_owner.BaseItems.Count; x++ )
        {
          if ( ((ComboBoxExItem)m_owner.BaseItems[x]).Tag == network )
          {
            retIndex = x;
            break;
          }//
        }//for

        return retIndex;
      }//public int IndexOf()      

      public int IndexOf( string text )
      {
        if ( text == null )
        {
          throw new ArgumentNullException( "text" );
        }//if null

        int retIndex = -1;

        for ( int x = 0; x<m_owner.BaseItems.Count; x++ )
        {
          if (( ((ComboBoxExItem)m_owner.BaseItems[x]).Tag == null) && 
              ( ((ComboBoxExItem)m_owner.BaseItems[x]).Text == text))
          {
            retIndex = x;
            break;
          }//
        }//for

        return retIndex;
      }//public int IndexOf()      

      public void Insert( int index, INetwork network )
      {
        if ( network == null )
        {
          throw new ArgumentNullException( "network" );
        }//if null

        // index == Count is allowed and appends. A larger index throws InvalidOperationException;
        // a negative one is left to the base collection.
        if ( index > m_owner.BaseItems.Count )
        {
          throw new InvalidOperationException( "Index is greater than the number of items in the ComboBox" );
        }


        ComboBoxExItem item = new ComboBoxExItem( network.Name, network, ComboBoxExNetworks.GetImageIndex( network ) );
        m_owner.BaseItems.Insert( index, item );    
      }//public void Insert()

      /// <summary>
      /// Inserts text into the list, setting the tag to null
      /// </summary>
      /// <param name="index"></param>
      /// <param name="text"></param>
      public void Insert( int index, string text ) 
      {
        Insert( index, text, -1 );
      }//public void Insert()

      /// <summary>
      /// No range check here; the base collection validates the index.
      /// </summary>
      public void Insert(int index, string text, int imageIndex)
      {
        if ( text == null )
        {
          throw new ArgumentNullException( "text" );
        }//if null

        ComboBoxExItem item = new ComboBoxExItem( text, null, imageIndex );
        m_owner.BaseItems.Insert( index, item );    
      }//public void Insert()

      public void Remove( INetwork network )
      {
        if ( network == null )
        {
          throw new ArgumentNullException( "network" );
        }//if null

        for ( int x = 0; x<m_owner.BaseItems.Count; x++ )
        {
          // Only the first matching entry is removed.
          if ( ((ComboBoxExItem)m_owner.BaseItems[x]).Tag == network )
          {
            m_owner.BaseItems.RemoveAt( x );
            break;
          }//
        }//for        
      }//public void Remove()

      public void Remove( string text )
      {
        if ( text == null )
        {
          throw new ArgumentNullException( "text" );
        }//if null

        for ( int x = 0; x<m_owner.BaseItems.Count; x++ )
        {
          if (( ((ComboBoxExItem)m_owner.BaseItems[x]).Tag == null ) && 
              ( ((ComboBoxExItem)m_owner.BaseItems[x]).Text == text ))
          {
            m_owner.BaseItems.RemoveAt( x );
            break;
          }//
        }//for        
      }//public void Remove()

      public void RemoveAt( int index )
      {
        // index == Count is rejected here. A negative index is left to the base collection.
        if ( index >= m_owner.BaseItems.Count )
        {
          throw new InvalidOperationException( "Index is greater than the number of items in the ComboBox" );
        }

        m_owner.BaseItems.RemoveAt( index );   
      }//public void RemoveAt()
      #endregion // Public Methods

      #region Class Indexer
      public INetwork this[ int index ]
      {       
        get 
        {
          // Returns null for text entries, which the enumerator relies on to skip them.
          return (INetwork)((ComboBoxExItem)m_owner.BaseItems[ index ]).Tag;
        }//get
        
        set 
        {
          if ( value == null )
          {
            throw new ArgumentNullException( "value" );
          }//if null

          // Replacing an entry always turns it into a network entry, even where a text entry
          // stood.
          ComboBoxExItem item = new ComboBoxExItem( value.Name, value, ComboBoxExNetworks.GetImageIndex( value ) );
          m_owner.BaseItems[ index ] = item;
        }//set
      }//public INetwork this[ int index ]
      #endregion // Class Indexer
    }//NetworkCollection
    #endregion // Inner Classes
  }//ComboBoxExNetworks
}//namespace TorteMex.PPS.UI.Core

#pragma warning restore
