/*
 * Describes an angle unit by a name and the factor that turns one of its values into radians. The
 * static constructor creates six shared instances and records them in a fixed list. ConvertTo
 * moves a value between any two units through radians, and ToString writes the unit in the same
 * bracketed UNIT text that the parsing constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Aid.GeoInfo.ArcShape
{
	public class AngularUnit
	{
		#region プロパティ

		private static List<AngularUnit> m_Units;
		public AngularUnit[] Units
		{
			get
			{
				// Returns a new array on each call, so callers cannot change the shared static
				// list.
				var count = m_Units.Count;
				AngularUnit[] units = new AngularUnit[count];
				m_Units.CopyTo(units, 0);
				return units;
			}
		}

		private static AngularUnit m_Radian;
		public static AngularUnit Radian
		{
			get { return m_Radian; }
		}

		private static AngularUnit m_DecimalDegree;
		public static AngularUnit DecimalDegree
		{
			get { return m_DecimalDegree; }
		}

		private static AngularUnit m_DecimalMinute;
		public static AngularUnit DecimalMinute
		{
			get { return m_DecimalMinute; }
		}

		private static AngularUnit m_DecimalSecond;
		public static AngularUnit DecimalSecond
		{
			get { return m_DecimalSecond; }
		}

		private static AngularUnit m_Gon;
		public static AngularUnit Gon
		{
			get { return m_Gon; }
		}

		private static AngularUnit m_Grad;
		public static AngularUnit Grad
		{
			get { return m_Grad; }
		}

		private string m_Name = "Decimal_Degree";
		public string Name
		{
			get { return m_Name; }
		}

		/// <summary>
		/// These defaults are overwritten by both constructors and only describe the field's
		/// initial state.
		/// </summary>
		private double m_ConversionFactor = 0.017453292519943295;
		public double ConversionFactor
		{
			get { return m_ConversionFactor; }
		}

		#endregion
		#region コンストラクタ

		/// <summary>
		/// The units are added in the order Radian, DecimalDegree, DecimalMinute, DecimalSecond,
		/// Gon, Grad, which is the order Units returns.
		/// </summary>
		static AngularUnit()
		{
			m_Units = new List<AngularUnit>();

			m_Radian = new AngularUnit("Radian", 1.0);
			m_DecimalDegree = new AngularUnit("Decimal_Degree", 0.017453292519943295);
			m_DecimalMinute = new AngularUnit("Decimal_Minute", 0.00029088820866572159);
			m_DecimalSecond = new AngularUnit("Decimal_Second", 0.0000048481368110953599);
			m_Gon = new AngularUnit("Gon", 0.015707963267948967);
			m_Grad = new AngularUnit("Grad", 0.015707963267948967);

			m_Units.Add(m_Radian);
			m_Units.Add(m_DecimalDegree);
			m_Units.Add(m_DecimalMinute);
			m_Units.Add(m_DecimalSecond);
			m_Units.Add(m_Gon);
			m_Units.Add(m_Grad);
		}

		public AngularUnit(string name, double conversionFactor)
		{
			m_Name = name;
			m_ConversionFactor = conversionFactor;
		}

		/// <summary>
		/// Expects the two values decoded from a UNIT element, a quoted name and a factor; any
		/// other count throws. The spaces and quotes around the name are removed, and a factor that
		/// cannot be parsed falls back to 1.0, which makes the unit behave like radians.
		/// </summary>
		public AngularUnit(string[] parameters)
		{
			if (parameters.Length != 2) throw new ArgumentException("parameters");
			m_Name = parameters[0].Trim().Trim('"');
			try
			{
				m_ConversionFactor = Convert.ToDouble(parameters[1], CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				m_ConversionFactor = 1.0;
			}
		}

		#endregion
		#region メソッド

		/// <summary>
		/// Converts through radians. For example, DecimalDegree.ConvertTo(Radian, 90) gives 90 *
		/// 0.017453292519943295 / 1.0, about 1.5708.
		/// </summary>
		public double ConvertTo(AngularUnit unit, double val)
		{
			return val * ConversionFactor / unit.ConversionFactor;
		}

		public override string ToString()
		{
			// Invariant culture keeps '.' as the decimal separator, so the text parses back the
			// same way under any locale.
			return string.Format("UNIT[\"{0}\",{1}]", m_Name, m_ConversionFactor.ToString(CultureInfo.InvariantCulture));
		}

		#endregion
	}
}
