/*
 * Reads XML one node at a time from a TextAsset's text, without building a tree. Each Read call
 * starts at the cursor m_Pos and looks at the first characters to decide which construct comes
 * next. It fills the node fields (NodeType, Name, Value, IsEmptyElement and the attribute
 * dictionary) and leaves the cursor just past the node. Callers loop on Read and inspect the
 * properties after each true result, because the next call overwrites them. Attribute values have
 * the listed entity texts replaced by their characters, while element text is returned as written.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;

namespace TALVOTRA 
{
	/// <summary>
	/// There is no way to rewind m_Pos, so reading the text a second time needs a new instance.
	/// </summary>
	public class XMLReader
	{
		protected TextAsset m_XML;
		/// <summary>
		/// The asset text is taken once in the constructor, and all parsing indexes this string.
		/// </summary>
		protected string m_XMLString;
		/// <summary>
		/// The cursor is the index of the next unread character and only moves forward.
		/// </summary>
		protected int m_Pos;
		/// <summary>
		/// Exclusive end index, equal to the text length.
		/// </summary>
		protected int m_End;
		protected XmlNodeType m_NodeType;
		protected string m_Name;
		protected string m_Value;
		/// <summary>
		/// Assigned only when Read returns an Element; any other node kind leaves the previous
		/// value in place.
		/// </summary>
		protected bool m_IsEmptyElement;
		/// <summary>
		/// Holds the attributes of the current element and is cleared at the start of every Read.
		/// </summary>
		protected Dictionary<string, string> m_Attributes;

		/// <summary>
		/// Maps entity text to a character and is applied to attribute values only; every
		/// occurrence of each key in the value is replaced.
		/// </summary>
		readonly static Dictionary<string, string> ESCAPED_ENTITIES = new Dictionary<string, string>
		{
			{ "&#2122;", "™" },
			{ "&#00A9;", "©" },
			{ "&#00AE;", "®" },
			{ "&quot;", "\"" },
			{ "&apos;", "'" },
			{ "&lt;", "<" },
			{ "&gt;", ">" },
			{ "&amp;", "&" },
		};

		public XMLReader( ref TextAsset xmlFile )
		{
			m_XML = xmlFile;
			m_XMLString = m_XML.text;
			m_Pos = 0;
			m_End = m_XMLString.Length;
			m_NodeType = XmlNodeType.None;
			m_Name = string.Empty;
			m_Value = string.Empty;
			m_IsEmptyElement = true; //per xs, empty elements are true by default
			m_Attributes = new Dictionary<string, string>();
		}
		
		public XmlNodeType NodeType
		{
			get { return m_NodeType; }
		}

		public string Name
		{
			get { return m_Name; }
		}

		public string Value
		{
			get { return m_Value; }
		}

		public bool IsEmptyElement
		{
			get { return m_IsEmptyElement; }
		}

		/// <summary>
		/// Advances to the next node and returns true when one was recognized. It returns false
		/// both at the end of the text and when the markup at the cursor cannot be parsed. In that
		/// case m_Pos stays where scanning stopped, and fields already set may remain.
		/// </summary>
		public bool Read()
		{
			// Reset so that values from the previous node do not carry over.
			m_NodeType = XmlNodeType.None;
			m_Name = string.Empty;
			m_Value = string.Empty;
			m_Attributes.Clear();

			if ( m_Pos >= m_End )
				return false;
			
			switch ( m_XMLString[m_Pos] )
			{
			// The character after '<' selects a comment, a declaration, an end tag or a start tag.
			case '<' :
				m_Pos++;
				if ( m_Pos < m_End )
				{
					switch ( m_XMLString[m_Pos] )
					{
					case '!' :
					{
						// Needs '<!--' and more than four characters left; otherwise it falls
						// through to return false.
						if ( ( m_End - m_Pos > 4 ) && ( m_XMLString.Substring ( m_Pos + 1, 2 ) == "--" ) )
						{
							// Value runs from the '!' to just before '-->', so '<!-- hi -->' gives
							// '!-- hi '.
							int begPos = m_Pos;
							// Stops three characters short of the end so the three-character
							// lookahead stays in range; a comment with no closing '-->' returns
							// false.
							while ( m_Pos < m_End - 3 )
							{
								if ( ( m_XMLString[m_Pos] == '-' ) && ( m_XMLString[m_Pos + 1] == '-' ) && ( m_XMLString[m_Pos + 2] == '>' ) )
								{
									m_Value = m_XMLString.Substring ( begPos, m_Pos - begPos );
									m_Pos += 3;
									m_NodeType = XmlNodeType.Comment;
									return true;
								}
								m_Pos++;
							}
						}
						break;
					}

					case '?' :
					{
						// Accepts only '<?xml'; any other '<?' construct returns false.
						if ( ( m_End - m_Pos > 5 ) && ( m_XMLString.Substring ( m_Pos + 1, 3 ) == "xml" ) )
						{
							// Skips '?xml' up to the first whitespace; reaching the end of the
							// text first returns false.
							while ( ( m_XMLString[m_Pos] != '\r' ) && ( m_XMLString[m_Pos] != '\n' ) && ( m_XMLString[m_Pos] != ' ' ) && ( m_XMLString[m_Pos] != '\t' ) )
							{
								m_Pos++;
								if ( m_Pos == m_End )
									return false;
							}

							// Value is everything from that whitespace to '?>', with the leading
							// whitespace kept, e.g. ' version="1.0"' for '<?xml version="1.0"?>'.
							int begPos = m_Pos;
							while ( m_Pos < m_End - 1 )
							{
								if ( ( m_XMLString[m_Pos] == '?' ) && ( m_XMLString[m_Pos + 1] == '>' ) )
								{
									m_Value = m_XMLString.Substring ( begPos, m_Pos - begPos );
									m_Pos += 2;
									m_NodeType = XmlNodeType.XmlDeclaration;
									return true;
								}
								m_Pos++;
							}
						}
						break;
					}

					case '/' :
					{
						// End tag: the name runs from after '/' to the first whitespace or '>'.
						if ( m_End - m_Pos > 2 )
						{
							m_Pos++;
							int begPos = m_Pos;

							int endPos = m_Pos;
							while ( ( m_XMLString[m_Pos] != '\r' ) && ( m_XMLString[m_Pos] != '\n' ) && ( m_XMLString[m_Pos] != ' ' ) && ( m_XMLString[m_Pos] != '\t' ) )
							{
								if ( m_XMLString[m_Pos] == '>' )
								{
									endPos = m_Pos;

									m_Name = m_XMLString.Substring ( begPos, endPos - begPos );
									m_NodeType = XmlNodeType.EndElement;
									m_Pos++;
									return true;
								}
								m_Pos++;
								if ( m_Pos == m_End )
									return false;
							}

							// The name ended at whitespace, so only whitespace may come before
							// '>'; any other character ends the loop and returns false.
							endPos = m_Pos;
							while ( ( m_XMLString[m_Pos] == '\r' ) || ( m_XMLString[m_Pos] == '\n' ) || ( m_XMLString[m_Pos] == ' ' ) || ( m_XMLString[m_Pos] == '\t' ) || ( m_XMLString[m_Pos] == '>' ) )
							{
								if ( m_XMLString[m_Pos] == '>' )
								{
									m_Name = m_XMLString.Substring ( begPos, endPos - begPos );
									m_NodeType = XmlNodeType.EndElement;
									m_Pos++;
									return true;
								}
								m_Pos++;
								if ( m_Pos == m_End )
									return false;
							}

							return false;
						}
						break;
					}
						
					// Start tag: m_Pos is at the first character of the name.
					default :
					{
						if ( m_End - m_Pos > 2 )
						{
							int begPos = m_Pos;

							int endPos = m_Pos;
							while ( ( m_XMLString[m_Pos] != '\r' ) && ( m_XMLString[m_Pos] != '\n' ) && ( m_XMLString[m_Pos] != ' ' ) && ( m_XMLString[m_Pos] != '\t' ) )
							{
								// A '/' in the name must be followed directly by '>', as in
								// '<br/>', which gives an empty Element named 'br'; otherwise Read
								// returns false.
								if ( m_XMLString[m_Pos] == '/' )
								{
									if ( m_End - m_Pos > 1 )
									{
										endPos = m_Pos;
										m_Pos++;
										if ( m_XMLString[m_Pos] == '>' )
										{
											m_IsEmptyElement = true;

											m_Name = m_XMLString.Substring ( begPos, endPos - begPos );
											m_NodeType = XmlNodeType.Element;
											m_Pos++;
											return true;
										}
									}
									return false;
								}
								else if ( m_XMLString[m_Pos] == '>' )
								{
									// A '>' right after the name, as in '<a>', gives a non-empty
									// Element.
									m_IsEmptyElement = false;
									endPos = m_Pos;

									m_Name = m_XMLString.Substring ( begPos, endPos - begPos );
									m_NodeType = XmlNodeType.Element;
									m_Pos++;
									return true;
								}
								m_Pos++;
								if ( m_Pos == m_End )
									return false;
							}

							// The name ended at whitespace, so Name and NodeType are set before
							// the attributes are read. A later attribute failure returns false
							// with these still filled.
							endPos = m_Pos;
							m_Name = m_XMLString.Substring ( begPos, endPos - begPos );
							m_NodeType = XmlNodeType.Element;

							// Reads attributes until '/>' or '>'; if the text runs out first, Read
							// returns false.
							while ( m_End - m_Pos > 0 )
							{
								while ( ( m_XMLString[m_Pos] == '\r' ) || ( m_XMLString[m_Pos] == '\n' ) || ( m_XMLString[m_Pos] == ' ' ) || ( m_XMLString[m_Pos] == '\t' ) )
								{
									m_Pos++;
									if ( m_Pos == m_End )
										return false;
								}

								if ( m_XMLString[m_Pos] == '/' )
								{
									if ( m_End - m_Pos > 1 )
									{
										endPos = m_Pos;
										m_Pos++;
										if ( m_XMLString[m_Pos] == '>' )
										{
											m_IsEmptyElement = true;
											m_Pos++;
											return true;
										}
									}
									return false;
								}
								else if ( m_XMLString[m_Pos] == '>' )
								{
									m_IsEmptyElement = false;
									m_Pos++;
									return true;
								}
								else
								{
									// The attribute name is the raw text from here up to '=';
									// meeting '>' first returns false.
									int attribPosBeg = m_Pos;
									while ( m_XMLString[m_Pos] != '=' )
									{
										if ( m_XMLString[m_Pos] == '>' )
											return false;

										m_Pos++;
										if ( m_Pos == m_End )
											return false;
									}
									int attribPosEnd = m_Pos;
									m_Pos++;

									// Only whitespace may sit between '=' and the opening quote;
									// any other character returns false.
									while ( ( m_XMLString[m_Pos] != '"' ) && ( m_XMLString[m_Pos] != '\'' ) )
									{
										while ( ( m_XMLString[m_Pos] != '\r' ) && ( m_XMLString[m_Pos] != '\n' ) && ( m_XMLString[m_Pos] != ' ' ) && ( m_XMLString[m_Pos] != '\t' ) )
										{
											return false;
										}
											
										m_Pos++;
										if ( m_Pos == m_End )
											return false;
									}
									// Position of the opening quote. Either ' or " works, and the
									// value ends at the next occurrence of the same character.
									int valuePosBeg = m_Pos;

									m_Pos++;
									if ( m_Pos == m_End )
										return false;

									while ( m_XMLString[m_Pos] != m_XMLString[valuePosBeg] )
									{
										m_Pos++;
										if ( m_Pos == m_End )
											return false;
									}
									// After stepping past the closing quote, the increment and
									// decrement below move both bounds inside the quotes. With
									// quotes at positions 5 and 8, the bounds become 6 and 8 and
									// the value is 'ab' for "ab".
									m_Pos++;
									int valuePosEnd = m_Pos;
	
									valuePosBeg++;
									valuePosEnd--;
									// The builder starts with the raw value and a capacity equal
									// to its length.
									StringBuilder builder = new StringBuilder( m_XMLString.Substring( valuePosBeg, valuePosEnd - valuePosBeg ), valuePosEnd - valuePosBeg );
									
									foreach ( string key in ESCAPED_ENTITIES.Keys )
									{
										builder.Replace( key, ESCAPED_ENTITIES[key] );
									}

									AddAttribute ( m_XMLString.Substring ( attribPosBeg, attribPosEnd - attribPosBeg ),
									              builder.ToString() );
								}
							}
						}
						break;
					}
					}
				}
				break;
				
			// A whitespace run becomes one Whitespace node, including a run that reaches the end
			// of the text.
			case '\t' :
			case '\n' :
			case '\r' :
			case ' ' :
			{
				int begPos = m_Pos;
				while ( ( m_XMLString[m_Pos] == '\r' ) || ( m_XMLString[m_Pos] == '\n' ) || ( m_XMLString[m_Pos] == ' ' ) || ( m_XMLString[m_Pos] == '\t' ) )
				{
					m_Pos++;
					if ( m_Pos >= m_End )
					{
						m_Value = m_XMLString.Substring ( begPos, m_Pos - begPos );
						m_NodeType = XmlNodeType.Whitespace;
						return true;
					}
				}
				int endPos = m_Pos;
				m_Value = m_XMLString.Substring ( begPos, endPos - begPos );
				m_NodeType = XmlNodeType.Whitespace;
				return true;
			}
				
			// Text is everything up to the next '<', with no entity decoding; text with no '<'
			// after it before the end returns false.
			default :
			{
				if ( m_Pos < m_End )
				{
					int begPos = m_Pos;
					while ( m_XMLString[m_Pos] != '<' )
					{
						m_Pos++;
						if ( m_Pos == m_End )
							return false;
					}
					m_Value = m_XMLString.Substring ( begPos, m_Pos - begPos );
					m_NodeType = XmlNodeType.Text;
					return true;
				}
				break;
			}
			}

			// Reached when a markup branch breaks out without recognizing a node.
			return false;
		}

		/// <summary>
		/// Returns null when the current node has no attribute of that name.
		/// </summary>
		public string GetAttribute( string name )
		{
			string attribVal = null;	// not found case
			m_Attributes.TryGetValue( name, out attribVal );
			return attribVal;
		}
		
		//for iterating through attributes
		public Dictionary<string, string> Attributes
		{
			// This is the live dictionary, cleared by the next Read, so copy it to keep the
			// entries.
			get { return m_Attributes; }
		}
		
		protected void AddAttribute( string name, string val )
		{
			// Indexer assignment means a repeated attribute name keeps its last value instead of
			// throwing.
			m_Attributes[name] = val;
		}
	}

	/// <summary>
	/// Values follow declaration order, from None = 0 to XmlDeclaration = 17.
	/// </summary>
	public enum XmlNodeType : byte
	{
		None = 0,
		Element,
		Attribute,
		Text,
		CDATA,
		EntityReference,
		Entity,
		ProcessingInstruction,
		Comment,
		Document,
		DocumentType,
		DocumentFragment,
		Notation,
		Whitespace,
		SignificantWhitespace,
		EndElement,
		EndEntity,
		XmlDeclaration
	}
}
