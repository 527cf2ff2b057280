/*
 * Holds one named numeric projection parameter, built either from a name and a value or from the
 * two strings of a parsed PARAMETER element. ToString writes it back as PARAMETER text, with the
 * number in the invariant culture.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	public class Parameter
	{
		#region Field

		private string m_Name;
		private double m_Value;
			
		#endregion

		#region Constructor

		public Parameter(string name, double val)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("name");

			m_Name = name;
			m_Value = val;
		}

		public Parameter(string[] parameters)
		{
			if (parameters.Length != 2)
				throw new ArgumentException("parameters");

			// Remove quote marks
			this.m_Name = parameters[0].Trim().Trim('"');

			// An unparsable value is swallowed, and Value stays at 0.
			try
			{
				this.m_Value = Convert.ToDouble(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
			}
		}

		#endregion

		#region Property

		public string Name
		{
			get {return m_Name;}
		}			

		public double Value
		{
			get {return m_Value;}
		}			

		#endregion

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "PARAMETER[\"{0}\",{1}]", this.m_Name, this.m_Value);
		}
	}
}
