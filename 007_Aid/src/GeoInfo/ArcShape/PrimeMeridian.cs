/*
 * Represents a prime meridian by name and longitude, and keeps one shared Greenwich instance at
 * longitude 0. Instances come from a name and a longitude, from the two strings of a parsed PRIMEM
 * element, or from the parameterless constructor. ToString writes them back as PRIMEM text using
 * invariant-culture numbers.
 */
using System;
namespace Aid.GeoInfo.ArcShape
{
	public class PrimeMeridian
	{
		#region Field

		private string m_Name = "Greenwich";
		private double m_Longitude;

		#endregion

		#region Static Field

		private static PrimeMeridian m_Greenwich;

		#endregion

		#region Constructor

		static PrimeMeridian()
		{
			m_Greenwich = new PrimeMeridian("Greenwich", 0);
		}

		/// <summary>
		/// Leaves the field defaults in place: the name Greenwich and a longitude of 0.
		/// </summary>
		public PrimeMeridian()
		{
		}

		public PrimeMeridian(string name, double longitude)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("name");

			m_Name = name;
			m_Longitude = longitude;
		}

		public PrimeMeridian(string[] parameters)
		{
			if (parameters.Length != 2)
				throw new ArgumentException("parameters");

			// Remove quote marks
			this.m_Name = parameters[0].Trim().Trim('"');

			// Parses with the invariant culture. On a FormatException the longitude stays 0.
			try
			{
				this.m_Longitude = Convert.ToDouble(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
			}
		}

		#endregion

		#region Static Property

		public static PrimeMeridian Greenwich
		{
			get { return m_Greenwich; }
		}

		#endregion

		#region Property

		public string Name
		{
			get {return m_Name;}
		}

		public double Longitude
		{
			get {return m_Longitude;}
		}

		#endregion

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "PRIMEM[\"{0}\",{1}]", this.m_Name, this.m_Longitude);
		}
	}
}
