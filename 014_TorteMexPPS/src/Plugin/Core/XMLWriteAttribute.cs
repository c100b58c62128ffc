using System;

namespace TorteMex.PPS.Plugin.Core
{
	/// <summary>
	/// Summary description for XMLWrite.
	/// </summary>
  [AttributeUsage( AttributeTargets.Property )]
  public class XMLWriteAttribute : Attribute
	{
    /// <summary>
    /// Tag and ParentTag stay null unless given. UseDescription defaults to true; the duplicate and
    /// sub-type flags default to false.
    /// </summary>
    private string m_MyXMLTag = null;
    private string m_MyParentXMLTag = null;
    private bool m_CreateDuplicateEntry = false;
    private bool m_IsSubType = false;
    private bool m_UseDescription = true;

    public XMLWriteAttribute()
    {
    }//public XMLWriteAttribute()

    public XMLWriteAttribute(string XMLTag )
    {
      m_MyXMLTag = XMLTag;
    }//public XMLWriteAttribute()
    public XMLWriteAttribute(string XMLTag, bool UseDescription )
    {
      m_MyXMLTag = XMLTag;
      m_UseDescription = UseDescription;
    }//public XMLWriteAttribute()

    /// <summary>
    /// With two tags the first is the outer (parent) element and the second the inner one, the
    /// reverse of the field order above.
    /// </summary>
    public XMLWriteAttribute( string OuterXMLTag, string InnerXMLTag )
    {
      m_MyXMLTag = InnerXMLTag;
      m_MyParentXMLTag = OuterXMLTag;
    }//public XMLWriteAttribute()

    public XMLWriteAttribute( string OuterXMLTag, string InnerXMLTag, bool DuplicateEntry )
    {
      m_MyXMLTag = InnerXMLTag;
      m_MyParentXMLTag = OuterXMLTag;
      m_CreateDuplicateEntry = DuplicateEntry;
    }//public XMLWriteAttribute()

    public XMLWriteAttribute( string OuterXMLTag, string InnerXMLTag, bool DuplicateEntry, bool UseDescription )
    {
      m_MyXMLTag = InnerXMLTag;
      m_MyParentXMLTag = OuterXMLTag;
      m_CreateDuplicateEntry = DuplicateEntry;
      m_UseDescription = UseDescription;
    }//public XMLWriteAttribute()

    public string Tag
    {
      get 
      { 
        return(m_MyXMLTag);
      }//get
    }//public string Tag

    public string ParentTag
    {
      get
      {
        return(m_MyParentXMLTag);
      }//get
    }//public string ParentTag

    public bool CreateDuplicate
    {
      get
      {
        return(m_CreateDuplicateEntry);
      }//get
    }//public bool CreateDuplicate

    public bool UseDescription
    {
      get
      {
        return( m_UseDescription );
      }//get
    }//public bool UseDescription

    /// <summary>
    /// The only setting no constructor takes; set it as a named argument, e.g. [XMLWrite("Tag",
    /// IsSubType = true)].
    /// </summary>
    public bool IsSubType
    {
      get
      {
        return(m_IsSubType );
      }//get
      set
      {
        m_IsSubType = value;
      }//set
    }//public bool IsSubType

	}//public class XMLWriteAttribute : Attribute
}//namespace TorteMex.PPS.Plugin.Core
