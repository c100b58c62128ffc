/*
 * A combo box whose entries are ComboBoxExItem objects kept in the base item list. Each entry is
 * either a station, whose Tag holds the IStation and whose text is its Name, or a plain text
 * entry, whose Tag is null. The nested StationCollection is the typed front for that list: every
 * add, insert, lookup and removal goes through its owner's BaseItems, so Count and indexes include
 * the text entries. The selection properties translate between the base selection and these two
 * kinds of entry, matching stations by reference and text entries by their text. All instances
 * share one static ImageList, and StationCollectionEnumerator walks the collection, skipping the
 * text entries.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TorteMex.PPS.CPA.Contracts;


////////////////////////////////////////////////////////////////////////////////
namespace TorteMex.PPS.UI.Core
////////////////////////////////////////////////////////////////////////////////
{
    ////////////////////////////////////////////////////////////////////////////
    public class ComboBoxExStations : ComboBoxEx
    ////////////////////////////////////////////////////////////////////////////
    {
        //////////////////////////////////////////////////////////////////////
        static ComboBoxExStations()
        //////////////////////////////////////////////////////////////////////
        {
            // Built once for the type; the list starts empty and is the same object every instance
            // receives in its constructor and that StationImageList returns.
            ImageList imageList = new ImageList();

            s_imageList = imageList;
        }

        //////////////////////////////////////////////////////////////////////
        public ComboBoxExStations()
        //////////////////////////////////////////////////////////////////////
        {
            // The wrapper keeps a reference to this control and stores no entries itself, so it
            // must exist before anything adds items.
            m_items = new StationCollection( this );
            // Every instance points at the one shared list, so an image added through
            // StationImageList changes it for all of them.
            ImageList = s_imageList;
        }

        ////////////////////////////////////////////////////////////////////////
        public static ImageList StationImageList
        ////////////////////////////////////////////////////////////////////////
        {
            get
            {
                return s_imageList;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public StationCollection Items
        //////////////////////////////////////////////////////////////////////
        {
            get
            {
                return m_items;
            }

            // The setter only swaps the wrapper; entries stay in a base list, and a collection
            // built for another owner would read and write that owner's list instead of this one.
            set
            {
                m_items = value;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public IStation SelectedItem
        //////////////////////////////////////////////////////////////////////
        {
            get
            {
                // Same result as SelectedValue: the selected station, or null when nothing is
                // selected or a text entry is selected.
                return SelectedValue;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public IStation SelectedValue
        //////////////////////////////////////////////////////////////////////
        {
            get
            {
                IStation result = null;
                // The base selection is cast to ComboBoxExItem, so the base list is expected to
                // hold only items of that type, as StationCollection adds them.
                ComboBoxExItem selectedItem = (ComboBoxExItem)base.SelectedValue;
                if( selectedItem != null )
                {
                    // A text entry has a null Tag, so selecting one yields null here, the same as
                    // no selection.
                    result = (IStation)selectedItem.Tag;
                }
                return result;
            }

            set
            {
                // -1 is kept when value is null or not in the list, and assigning it below clears
                // the selection.
                int selectedIndex = -1;
                if( value != null )
                {
                    for( int i = 0; i < Items.Count; i++ )
                    {
                        ComboBoxExItem stationItem = (ComboBoxExItem)base.Items[i];
                        // Reference comparison: a different IStation object with the same Name
                        // does not match, and the first matching entry wins.
                        if( stationItem.Tag == value )
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
                SelectedIndex = selectedIndex;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public string SelectedText
        //////////////////////////////////////////////////////////////////////
        {
            get
            {
                string result = null;
                ComboBoxExItem selectedItem = (ComboBoxExItem)base.SelectedValue;
                // Only text entries count: when a station is selected this returns null even
                // though its item has text.
                if( ( selectedItem != null )
                    && ( selectedItem.Tag == null ) )
                {
                    result = selectedItem.Text;
                }
                return result;
            }

            set
            {
                int selectedIndex = -1;
                if( value != null )
                {
                    for( int i = 0; i < Items.Count; i++ )
                    {
                        ComboBoxExItem stationItem = (ComboBoxExItem)base.Items[i];
                        // Stations are skipped even when their text equals value; the first text
                        // entry with equal text is selected, otherwise the selection is cleared.
                        if( ( stationItem.Tag == null )
                            && ( stationItem.Text == value ) )
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
                SelectedIndex = selectedIndex;
            }
        }

        //////////////////////////////////////////////////////////////////////
        public bool IsTextSelected
        //////////////////////////////////////////////////////////////////////
        {
            get
            {
                // True only when a text entry is selected; false for a selected station or no
                // selection.
                return ( SelectedText != null );
            }
        }

        //////////////////////////////////////////////////////////////////////
        public bool IsIStationSelected
        //////////////////////////////////////////////////////////////////////
        {
            get
            {
                // True only for a selected entry whose Tag is set, that is, a station.
                return ( SelectedValue != null );
            }
        }

        //////////////////////////////////////////////////////////////////////
        protected ObjectCollection BaseItems
        //////////////////////////////////////////////////////////////////////
        {
            get
            {
                // Gives the nested StationCollection direct access to the underlying list through
                // its owner.
                return base.Items;
            }
        }

        
        //////////////////////////////////////////////////////////////////////
        public static int GetImageIndex( IStation radioStation )
        //////////////////////////////////////////////////////////////////////
        {
            // Returns -1 for every station; Insert and the indexer setter pass this value as the
            // image index, while Add(IStation) uses the station's Icon instead.
            return -1;
        }

        //////////////////////////////////////////////////////////////////////
        public class StationCollection : System.Collections.IEnumerable
        //////////////////////////////////////////////////////////////////////
        {
            ////////////////////////////////////////////////////////////////////
            public StationCollection( ComboBoxExStations owner )
            ////////////////////////////////////////////////////////////////////
            {
                if( owner == null )
                {
                    throw new ArgumentNullException( "owner" );
                }

                m_owner = owner;
            }

            ////////////////////////////////////////////////////////////////////
            public int Count
            ////////////////////////////////////////////////////////////////////
            {
                get
                {
                    // Counts every base entry, text entries included, so indexes here line up with
                    // the base list and with SelectedIndex.
                    return m_owner.BaseItems.Count;
                }
            }

            ////////////////////////////////////////////////////////////////////
            public int Add( IStation radioStation )
            ////////////////////////////////////////////////////////////////////
            {
                if( radioStation == null )
                {
                    throw new ArgumentNullException( "radioStation" );
                }

                // Text comes from Name and the image from Icon; the station itself goes into Tag,
                // which is what every later lookup compares against.
                ComboBoxExItem item = new ComboBoxExItem( radioStation.Name, radioStation, radioStation.Icon );
                // Returns the position the base list reports for the new item.
                return m_owner.BaseItems.Add( item );
            }

            ////////////////////////////////////////////////////////////////////
            public int Add( string text )
            ////////////////////////////////////////////////////////////////////
            {
                // -1 is the image index a text entry gets when none is given.
                return Add( text, -1 );
            }

            ////////////////////////////////////////////////////////////////////
            public int Add( string text, int imageIndex )
            ////////////////////////////////////////////////////////////////////
            {
                if( text == null )
                {
                    throw new ArgumentNullException( "text" );
                }

                // The null Tag marks this as a text entry: text lookups match only such entries,
                // and the enumerator skips them.
                ComboBoxExItem item = new ComboBoxExItem( text, null, imageIndex );
                return m_owner.BaseItems.Add( item );
            }

            ////////////////////////////////////////////////////////////////////
            public void AddRange( IStation[] radioStations )
            ////////////////////////////////////////////////////////////////////
            {
                if( radioStations == null )
                {
                    throw new ArgumentNullException( "radioStations" );
                }

                // Adds one element at a time, so a null element throws from Add partway through
                // and leaves the elements before it in the list.
                foreach( IStation radioStation in radioStations )
                {
                    Add( radioStation );
                }
            }

            ////////////////////////////////////////////////////////////////////
            public void AddRange( string[] texts )
            ////////////////////////////////////////////////////////////////////
            {
                if( texts == null )
                {
                    throw new ArgumentNullException( "texts" );
                }

                // As with stations, a null string stops the loop with the earlier strings already
                // added.
                foreach( string text in texts )
                {
                    Add( text );
                }
            }

            ////////////////////////////////////////////////////////////////////
            public void Clear()
            ////////////////////////////////////////////////////////////////////
            {
                // Removes text entries as well as stations.
                m_owner.BaseItems.Clear();
            }

            ////////////////////////////////////////////////////////////////////
            public System.Collections.IEnumerator GetEnumerator()
            ////////////////////////////////////////////////////////////////////
            {
                // Each call returns a fresh enumerator positioned before the first entry; it reads
                // the live list rather than a copy.
                return new StationCollectionEnumerator( this );
            }

            ////////////////////////////////////////////////////////////////////
            public int IndexOf( IStation radioStation )
            ////////////////////////////////////////////////////////////////////
            {
                if( radioStation == null )
                {
                    throw new ArgumentNullException( "radioStation" );
                }

                int result = -1;
                // Linear scan by reference that returns the first match or -1; text entries never
                // match because their Tag is null.
                for( int i = 0; i < m_owner.BaseItems.Count; i++ )
                {
                    if( ((ComboBoxExItem)m_owner.BaseItems[i]).Tag == radioStation )
                    {
                        result = i;
                        break;
                    }
                }
                return result;
            }

            ////////////////////////////////////////////////////////////////////
            public int IndexOf( string text )
            ////////////////////////////////////////////////////////////////////
            {
                if( text == null )
                {
                    throw new ArgumentNullException( "text" );
                }

                int result = -1;
                // Looks only at text entries, so a station whose Name equals text is not found.
                for( int i = 0; i < m_owner.BaseItems.Count; i++ )
                {
                    if( ( ((ComboBoxExItem)m_owner.BaseItems[i]).Tag == null )
                        && ( ((ComboBoxExItem)m_owner.BaseItems[i]).Text == text ) )
                    {
                        result = i;
                        break;
                    }
                }
                return result;
            }

            ////////////////////////////////////////////////////////////////////
            public void Insert( int index, IStation radioStation )
            ////////////////////////////////////////////////////////////////////
            {
                if( radioStation == null )
                {
                    throw new ArgumentNullException( "radioStation" );
                }

                // Unlike Add(IStation), the image index comes from GetImageIndex rather than the
                // station's Icon.
                ComboBoxExItem item = new ComboBoxExItem( radioStation.Name, radioStation, GetImageIndex( radioStation ) );
                // An index outside 0 to Count makes the base list throw.
                m_owner.BaseItems.Insert( index, item );
            }

            ////////////////////////////////////////////////////////////////////
            public void Insert( int index, string text )
            ////////////////////////////////////////////////////////////////////
            {
                Insert( index, text, -1 );
            }

            ////////////////////////////////////////////////////////////////////
            public void Insert( int index, string text, int imageIndex )
            ////////////////////////////////////////////////////////////////////
            {
                if( text == null )
                {
                    throw new ArgumentNullException( "text" );
                }

                ComboBoxExItem item = new ComboBoxExItem( text, null, imageIndex );
                m_owner.BaseItems.Insert( index, item );
            }

            ////////////////////////////////////////////////////////////////////
            public void Remove( IStation radioStation )
            ////////////////////////////////////////////////////////////////////
            {
                if( radioStation == null )
                {
                    throw new ArgumentNullException( "radioStation" );
                }

                // Only the first entry holding this station is removed; a station added twice
                // keeps its second entry, and a missing station is ignored without error.
                for( int i = 0; i < m_owner.BaseItems.Count; i++ )
                {
                    if( ((ComboBoxExItem)m_owner.BaseItems[i]).Tag == radioStation )
                    {
                        m_owner.BaseItems.RemoveAt( i );
                        break;
                    }
                }
            }

            ////////////////////////////////////////////////////////////////////
            public void Remove( string text )
            ////////////////////////////////////////////////////////////////////
            {
                if( text == null )
                {
                    throw new ArgumentNullException( "text" );
                }

                // Removes the first text entry with equal text; station entries are never removed
                // this way.
                for( int i = 0; i < m_owner.BaseItems.Count; i++ )
                {
                    if( ( ((ComboBoxExItem)m_owner.BaseItems[i]).Tag == null )
                        && ( ((ComboBoxExItem)m_owner.BaseItems[i]).Text == text ) )
                    {
                        m_owner.BaseItems.RemoveAt( i );
                        break;
                    }
                }
            }

            ////////////////////////////////////////////////////////////////////
            public void RemoveAt( int index )
            ////////////////////////////////////////////////////////////////////
            {
                m_owner.BaseItems.RemoveAt( index );
            }

            ////////////////////////////////////////////////////////////////////
            public IStation this[int index]
            ////////////////////////////////////////////////////////////////////
            {
                get
                {
                    // Returns null for a text entry, which is how the enumerator recognises
                    // entries to skip.
                    return (IStation)((ComboBoxExItem)m_owner.BaseItems[index]).Tag;
                }

                set
                {
                    if( value == null )
                    {
                        throw new ArgumentNullException( "value" );
                    }

                    // Replaces the whole entry instead of changing its Tag, so a text entry at
                    // that index becomes a station entry.
                    ComboBoxExItem item = new ComboBoxExItem( value.Name, value, GetImageIndex( value ) );
                    m_owner.BaseItems[index] = item;
                }
            }

            protected ComboBoxExStations m_owner;
        }
        /// <summary>
        /// Set in the constructor to a collection owned by this control.
        /// </summary>
        protected StationCollection m_items;
        /// <summary>
        /// Shared by all instances; created in the static constructor.
        /// </summary>
        protected static ImageList s_imageList;
    }
}
