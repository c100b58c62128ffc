using System;
using TorteMex.PPS.Core.Contracts;
using TorteMex.PPS.SPG.Core;


namespace TorteMex.PPS.Plugin.SPG.Validation
{
	/// <summary>
	/// This validator supports entering an IP address in the long form with optional 
	/// mask and compares it to a destination network.
	/// </summary>
	public class IPAddressValidDestinationPropertyValidator : IPAddressPropertyValidator
	{
		private bool m_allowBlank;
		/// <summary>
		/// Gets or sets whether the address can be blank.
		/// </summary>
		public bool AllowBlank
		{
			get { return m_allowBlank; }
			set { m_allowBlank = value; }
		}

		/// <summary>
		/// This default constructor defaults A_CLASS and B_CLASS to allow only valid network outputs rather than 
		/// valid destinations.
		/// </summary>
		/// <param name="allowBlank">Whether the address is allowed to be blank.</param>
		public IPAddressValidDestinationPropertyValidator( bool allowBlank )
			: base( true, 0, 223, true, 0, 255, true, 0, 255, true, 0, 255 )
		{
			m_allowBlank = allowBlank;
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public IPAddressValidDestinationPropertyValidator()
			:base( true, true, true, true )
		{
		}

		/// <summary>
		/// This constructor supports comparing this IP instance to a mask property with 
		/// propertyName in the parent object.
		/// </summary>
		/// <param name="maskPropertyName"></param>
		public IPAddressValidDestinationPropertyValidator( String maskPropertyName )
			:base( true, true, true, true, maskPropertyName )
		{
		}

		/// <summary>
		/// This constructor supports comparing this IP instance to a mask property with 
		/// propertyName and the network property in the parent object.
		/// </summary>
		/// <param name="maskPropertyName"></param>
		/// <param name="networkPropertyName"></param>
		public IPAddressValidDestinationPropertyValidator( String maskPropertyName, String networkPropertyName )
			: base( true, true, true, true, maskPropertyName, networkPropertyName )
		{
		}

		#region PropertyValidatorAttribute Overrides

		/// <summary>
		/// This override checks the format of the IP address as well as performs a destination to 
		/// destination comparison on both arguments.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="ex"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public override bool Validate( object value, out Exception ex, params object[] args )
		{
			// The base checks format and octet ranges first; the destination comparison below runs
			// only when that passes, so ex keeps the base result on failure.
			bool validated = base.Validate( value, out ex, args );

			if ( validated )
			{
				IIPAddress address = null;
				IIPAddress mask = null;
				
				// args[0] is taken as the network address and args[1] as its mask; entries of
				// another type count as absent and select a looser comparison.
				if ( args.Length >= 1 )
				{
					address = args[0] as IIPAddress;

					if ( args.Length >= 2 )
					{
						mask = args[1] as IIPAddress;
					}
				}
				
				IIPAddress vdcip = value as IIPAddress;
				// A blank value passes only when AllowBlank is set; otherwise it goes on to the
				// destination checks below.
				if ( vdcip.IsBlank && m_allowBlank )
				{
					validated = true;
				}
				else if ( mask != null && address != null )
				{
					validated = vdcip.IsValidDestination( address, mask );
					if ( !validated )
					{
						ex = new ToolTipException( SPGResource.InvalidDestinationIP,
							String.Format( SPGResource.InvalidIPThree, value, address, mask ),
							new ArgumentOutOfRangeException() );
					}
				}
				else if ( address != null )
				{
					validated = vdcip.IsValidDestination( address );
					if ( !validated )
					{
						ex = new ToolTipException( SPGResource.InvalidDestinationIP,
							String.Format( SPGResource.InvalidIPTwo, value, address ),
							new ArgumentOutOfRangeException() );
					}
				}
				else
				{
					// With no network address supplied, the value is judged on its own.
					validated = vdcip.IsValidDestination();
					if ( !validated )
					{
						ex = new ToolTipException( SPGResource.InvalidDestinationIP,
							String.Format( SPGResource.InvalidIPOne, value ),
							new ArgumentOutOfRangeException() );
					}
				}

			}

			return validated;
		}

		#endregion 
	}
}
