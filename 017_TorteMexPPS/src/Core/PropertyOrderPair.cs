/*
 * Sort key that pairs a property name with an order number; pairs sort by ascending order first,
 * and then by name through culture-sensitive String.Compare.
 */
using System;

namespace TorteMex.PPS.Core
{
	internal class PropertyOrderPair : System.IComparable
	{
		public PropertyOrderPair(string name, int order)
		{
			this.m_name = name;
			this.m_order = order;
		}

		int m_order = 0;
		public string Name
		{
			get { return m_name; }
		}
		string m_name = null;

		#region IComparable Members

		public int CompareTo(object obj)
		{
			PropertyOrderPair otherPair = ( PropertyOrderPair ) obj;
			if ( otherPair.m_order == this.m_order )
			{
				string rhs = ( ( PropertyOrderPair ) obj ).m_name;

				return String.Compare( m_name, rhs );
			}
			// Only differing orders reach this line. For example, this order 2 against other order
			// 1 returns 1, which places this pair after the other.
			return ( ( int ) otherPair.m_order > ( int ) m_order ? -1 : 1 );
		}

		#endregion
	}
}
