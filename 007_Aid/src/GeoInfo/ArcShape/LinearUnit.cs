/*
 * Describes a length unit by its name and its factor in meters per unit. A static catalog of
 * fifteen predefined units is built once in the static constructor and exposed through the static
 * properties and the Units copy. Units can also be built directly, or from the two strings of a
 * parsed UNIT element. Conversion between any two units passes through their meter factors, and
 * ToString writes a unit back as UNIT text that the string-array constructor can read again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Aid.GeoInfo.ArcShape
{
	/// <summary>
	/// Defines a length type.
	/// </summary>
	public class LinearUnit
	{
		#region Field

		private string m_Name = "Meter";
		/// <summary>
		/// Meters per one of this unit. Both constructors overwrite the name, but the factor stays
		/// 1 when the string-array constructor cannot parse its second element.
		/// </summary>
		private double m_ConversionFactor = 1;

		#endregion

		#region Static Field

		/// <summary>
		/// Catalog in insertion order. Its initializer runs before the static constructor body, so
		/// the list already exists when the units are added to it.
		/// </summary>
		private static List<LinearUnit> m_Units = new List<LinearUnit>();
		private static LinearUnit m_Meter;
		private static LinearUnit m_InternationalFoot;
		private static LinearUnit m_USFoot;
		private static LinearUnit m_ModifiedAmericanFoot;
		private static LinearUnit m_ClarkesFoot;
		private static LinearUnit m_IndianFoot;
		private static LinearUnit m_Link;
		private static LinearUnit m_BenoitLink;
		private static LinearUnit m_SearsLink;
		private static LinearUnit m_BenoitChain;
		private static LinearUnit m_SearsChain;
		private static LinearUnit m_IndianYard;
		private static LinearUnit m_SearsYard;
		private static LinearUnit m_Fathom;
		private static LinearUnit m_NauticalMile;

		#endregion

		#region Constructor

		/// <summary>
		/// Builds each predefined unit once and adds it to m_Units in the same order as declared,
		/// which is also the order that Units returns.
		/// </summary>
		static LinearUnit()
		{
			m_Meter = new LinearUnit("Meter",1);
			m_InternationalFoot = new LinearUnit("Foot_(International)",0.3048);
			m_USFoot = new LinearUnit("U.S._Foot",0.30480060960121924);
			m_ModifiedAmericanFoot = new LinearUnit("Modified_American_Foot",0.30481225298450601);
			m_ClarkesFoot = new LinearUnit("Clarke's_Foot",0.30479726511509962);
			m_IndianFoot = new LinearUnit("Indian_Foot",0.30479951799004228);
			m_Link = new LinearUnit("Link",0.20116619497596572);
			m_BenoitLink = new LinearUnit("Link_(Benoit)",0.20116782494375873);
			m_SearsLink = new LinearUnit("Link_(Sears)",0.20116765121552632);
			m_BenoitChain = new LinearUnit("Chain_(Benoit)",20.116782494375872);
			m_SearsChain = new LinearUnit("Chain_(Sears)",20.116765121552632);
			m_IndianYard = new LinearUnit("Yard_(Indian)",0.91439855397012678);
			m_SearsYard = new LinearUnit("Yard_(Sears)",0.91439841461602874);
			m_Fathom = new LinearUnit("Fathom",1.8288);
			m_NauticalMile = new LinearUnit("Nautical_Mile",1852);

			m_Units.Add(m_Meter);
			m_Units.Add(m_InternationalFoot);
			m_Units.Add(m_USFoot);
			m_Units.Add(m_ModifiedAmericanFoot);
			m_Units.Add(m_ClarkesFoot);
			m_Units.Add(m_IndianFoot);
			m_Units.Add(m_Link);
			m_Units.Add(m_BenoitLink);
			m_Units.Add(m_SearsLink);
			m_Units.Add(m_BenoitChain);
			m_Units.Add(m_SearsChain);
			m_Units.Add(m_IndianYard);
			m_Units.Add(m_SearsYard);
			m_Units.Add(m_Fathom);
			m_Units.Add(m_NauticalMile);
		}

		#endregion

		#region Static Property

		/// <summary>
		/// Meter
		/// </summary>
		public static LinearUnit Meter
		{
			get { return m_Meter; }
		}

		/// <summary>
		/// International Foot
		/// </summary>
		public static LinearUnit InternationalFoot
		{
			get { return m_InternationalFoot; }
		}

		/// <summary>
		/// U.S. Foot
		/// </summary>
		public static LinearUnit USFoot
		{
			get { return m_USFoot; }
		}

		/// <summary>
		/// Modified American Foot
		/// </summary>
		public static LinearUnit ModifiedAmericanFoot
		{
			get { return m_ModifiedAmericanFoot; }
		}

		/// <summary>
		/// Clarke's Foot
		/// </summary>
		public static LinearUnit ClarkesFoot
		{
			get { return m_ClarkesFoot; }
		}

		/// <summary>
		/// Indian Foot
		/// </summary>
		public static LinearUnit IndianFoot
		{
			get { return m_IndianFoot; }
		}

		/// <summary>
		/// Link
		/// </summary>
		public static LinearUnit Link
		{
			get { return m_Link; }
		}

		/// <summary>
		/// Link (Benoit)
		/// </summary>
		public static LinearUnit BenoitLink
		{
			get { return m_BenoitLink; }
		}

		/// <summary>
		/// Link (Sears)
		/// </summary>
		public static LinearUnit SearsLink
		{
			get { return m_SearsLink; }
		}

		/// <summary>
		/// Chain (Benoit)
		/// </summary>
		public static LinearUnit BenoitChain
		{
			get { return m_BenoitChain; }
		}

		/// <summary>
		/// Chain (Sears)
		/// </summary>
		public static LinearUnit SearsChain
		{
			get { return m_SearsChain; }
		}

		/// <summary>
		/// Yard (Indian)
		/// </summary>
		public static LinearUnit IndianYard
		{
			get { return m_IndianYard; }
		}

		/// <summary>
		/// Yard (Sears)
		/// </summary>
		public static LinearUnit SearsYard
		{
			get { return m_SearsYard; }
		}

		/// <summary>
		/// Fathom
		/// </summary>
		public static LinearUnit Fathom
		{
		    get { return m_Fathom; }
		}

		/// <summary>
		/// Nautical Mile
		/// </summary>
		public static LinearUnit NauticalMile
		{
			get { return m_NauticalMile; }
		}
		#endregion

		#region Static method

		public LinearUnit[] Units
		{
			get
			{
				// Copies the catalog into a new array on every call, so callers can reorder or
				// overwrite the array without touching the shared list. The elements are still the
				// shared LinearUnit instances.
				LinearUnit[] unitArray = new LinearUnit[m_Units.Count];
				m_Units.CopyTo(unitArray, 0);
				return unitArray;
			}
		}
		#endregion

		#region Constructor

		public LinearUnit(string name, double conversionFactor)
		{
			m_Name = name;
			m_ConversionFactor = conversionFactor;
		}

		/// <summary>
		/// Takes the two strings of a UNIT element: a name that may be quoted, and a factor. Any
		/// count other than two throws ArgumentException before anything is read.
		/// </summary>
		public LinearUnit(string[] parameters)
		{
			if (parameters.Length != 2)
				throw new ArgumentException("parameters");

			// Remove quote marks
			this.m_Name = parameters[0].Trim().Trim('"');

			// The number is read with the invariant culture, so "0.3048" parses the same under any
			// locale. A FormatException is swallowed, and the factor keeps its default of 1.
			try
			{
				this.m_ConversionFactor = Convert.ToDouble(parameters[1], CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
			}
		}
		
		#endregion

		#region Property

		public string Name
		{
			get { return m_Name; }
		}

		public double ConversionFactor
		{
			get { return m_ConversionFactor; }
		}
		#endregion

		#region Method

		/// <summary>
		/// Converts val from this unit into the target unit by going through meters. For example,
		/// 10 international feet to meters is 10 * 0.3048 / 1 = 3.048, and back again is 3.048 * 1
		/// / 0.3048 = 10. A target factor of 0 yields infinity or NaN rather than an exception.
		/// </summary>
		public double ConvertTo(LinearUnit unit, double val)
		{
			return val * this.ConversionFactor / unit.ConversionFactor;
		}

		public override string ToString()
		{
			// The factor is written with the invariant culture, so reading the text back does not
			// depend on the current culture.
			return string.Format("UNIT[\"{0}\",{1}]", this.m_Name, this.m_ConversionFactor.ToString(CultureInfo.InvariantCulture));
		}

		#endregion
	}
}
