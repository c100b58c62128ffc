/*
 * Orders objects by a display name, either as plain case-insensitive text or, in smart mode, by a
 * leading text part and a trailing run of digits compared by value. GetString takes the name from
 * the known plan types, and Compare passes it to CompareName or String.Compare. The Sort overloads
 * copy their input and sort the copy with this comparer.
 */
using System;
using System.Collections.Generic;

namespace TorteMex.PPS.UI.Core
{
	/// <summary>
	/// Sorts items by name, optionally comparing trailing numbers numerically.
	/// </summary>
	public class SmartSorter<T> : System.Collections.Generic.IComparer<T>
	{
		public SmartSorter() : this(true)
		{
		}

		private bool m_smartSort = true;

		public SmartSorter(bool smart)
		{
			m_smartSort = smart;
		}

		/// <summary>
		/// Each overload sorts a new list, so the caller's collection keeps its order.
		/// </summary>
		public List<T> Sort(IEnumerable<T> enumerable)
		{
			return SortInternal(new List<T>(enumerable));
		}

		public List<T> Sort(T[] items)
		{
			return SortInternal(new List<T>(items));
		}

		public List<T> Sort(List<T> list)
		{
			return SortInternal(new List<T>(list));
		}

		protected virtual List<T> SortInternal(List<T> list)
		{
			list.Sort(this);
			return list;
		}

		public bool SmartSort
		{
			get { return m_smartSort; }
			set { m_smartSort = value; }
		}

		#region IComparer Members

		public int Compare(T x, T y)
		{
			string name1 = GetString(x);
			string name2 = GetString(y);

			int compare = 0;
			if(SmartSort)
			{
				compare = CompareName(name1, name2);
			}
			else
			{
				compare = String.Compare(name1, name2, true);
			}

			return compare;
		}

		#endregion

		/// <summary>
		/// Interfaces are tried in a fixed order and the first match wins; a waveform is named by
		/// its associated network, other objects by ToString, and null by an empty string.
		/// </summary>
		protected virtual string GetString(object obj)
		{
			string retVal = null;

            TorteMex.PPS.CPA.Contracts.IStation station = obj as TorteMex.PPS.CPA.Contracts.IStation;
			if(station != null)
			{
				retVal = station.Name;
			}
			else
			{
                TorteMex.PPS.CPA.Contracts.IWaveform waveform = obj as TorteMex.PPS.CPA.Contracts.IWaveform;
				if(waveform != null)
				{
					retVal = waveform.GetAssociatedNetwork().Name;
				}
				else
				{
                    TorteMex.PPS.CPA.Contracts.ITopology topology = obj as TorteMex.PPS.CPA.Contracts.ITopology;
					if(topology != null)
					{
						retVal = topology.Name;
					}
					else
					{
                        TorteMex.PPS.CPA.Contracts.INetwork network = obj as TorteMex.PPS.CPA.Contracts.INetwork;
						if(network != null)
						{
							retVal = network.Name;
						}
						else // if we still don't know.
						{
							if(obj != null)
							{
								retVal = obj.ToString();
							}
							else
							{
								retVal = String.Empty;
							}
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Example: "Net9" and "Net10" share the prefix "Net", and their suffixes pad to "09" and
		/// "10", so Net9 sorts first, where a plain text compare puts Net10 first. Suffixes "01"
		/// and "1" pad to equal strings and compare as 0.
		/// </summary>
		public static int CompareName(string name1, string name2)
		{
			string prefix1, suffix1;
			SplitName(name1, out prefix1, out suffix1);

			string prefix2, suffix2;
			SplitName(name2, out prefix2, out suffix2);

			int compare = String.Compare(prefix1, prefix2, true);

			if(compare == 0)
			{
				if (suffix1.Length > suffix2.Length)
				{
					suffix2 = new string('0', suffix1.Length - suffix2.Length) + suffix2;
				}
				else if (suffix2.Length > suffix1.Length)
				{
					suffix1 = new string('0', suffix2.Length - suffix1.Length) + suffix1;
				}
				compare = String.Compare(suffix1, suffix2);
			}

			return compare;
		}

		public static void SplitName(string name, out string alphaPart, out string numericPart)
		{
			int numPos = 0;

			// Scans back for the last non-digit; an all-digit name leaves numPos at 0, giving an
			// empty text part, and an empty name gives two empty parts.
			for(int i = name.Length - 1; i >= 0; i--)
			{
				if(!Char.IsDigit(name[i]))
				{
					numPos = i + 1;
					break;
				}
			}

			alphaPart = name.Substring(0, numPos);
			numericPart = name.Substring(numPos);
		}
	}
}
