/*
 * Holds a bitmap with its georeferencing values (bounding latitudes and longitudes, tie point,
 * scale factors, pixels per meter, datum, projection), each set on its own with no checks or
 * calculations between them.
 */
using System.Drawing;


namespace GarleNex
{
	public class GeoBitmap
	{
		/// <summary>
		/// Only the image is set here; the numeric values start at 0 and Datum and Projection at
		/// their defaults until a caller assigns them.
		/// </summary>
		public GeoBitmap(System.Drawing.Bitmap bmp)
		{
			m_Image = bmp;
		}

		/// <summary>
		/// Setting this swaps only the bitmap reference; bounds and scale values stay as they were.
		/// </summary>
		public Bitmap Image
		{
			get { return m_Image; }
			set { m_Image = value; }
		}
		public double XScaleFactor
		{
			get { return m_XScaleFactor; }
			set { m_XScaleFactor = value; }
		}
		public double YScaleFactor
		{
			get { return m_YScaleFactor; }
			set { m_YScaleFactor = value; }
		}

		public Datum Datum
		{
			get { return m_Datum; }
			set { m_Datum = value; }
		}
		public Projection Projection
		{
			get { return m_Projection; }
			set { m_Projection = value; }
		}
		/// <summary>
		/// Nothing here derives pixels per meter from the scale factors or bounds, so each value
		/// must be set separately.
		/// </summary>
		public double YPixelsPerMeter
		{
			get { return m_YPixelsPerMeter; }
			set { m_YPixelsPerMeter = value; }
		}
		public double XPixelsPerMeter
		{
			get { return m_XPixelsPerMeter; }
			set { m_XPixelsPerMeter = value; }
		}
		public double TopLatitude
		{
			get { return m_TopLatitude; }
			set { m_TopLatitude = value; }
		}
		public double BottomLatitude
		{
			get { return m_BottomLatitude; }
			set { m_BottomLatitude = value; }
		}
		public double LeftLongitude
		{
			get { return m_LeftLongitude; }
			set { m_LeftLongitude = value; }
		}
		public double RightLongitude
		{
			get { return m_RightLongitude; }
			set { m_RightLongitude = value; }
		}
		public double XTiePoint
		{
			get { return m_XTiePoint; }
			set { m_XTiePoint = value; }
		}
		public double YTiePoint
		{
			get { return m_YTiePoint; }
			set { m_YTiePoint = value; }
		}

		/// <summary>
		/// Backing fields, each used only by its matching property.
		/// </summary>
		private Bitmap	m_Image;
		private double	m_XTiePoint;
		private double	m_YTiePoint;
		private double	m_TopLatitude;
		private double	m_BottomLatitude;
		private double	m_LeftLongitude;
		private double	m_RightLongitude;
		private double	m_XScaleFactor;
		private double	m_YScaleFactor;
		private Datum	m_Datum;
		private Projection m_Projection;
		private double	m_XPixelsPerMeter;
		private double	m_YPixelsPerMeter;
	}
}
