/*
 * Names a map projection and keeps one shared Transverse_Mercator instance, which the UTM factory
 * uses. It is built from a name or from the single string of a parsed PROJECTION element, and
 * ToString writes it as PROJECTION text.
 */
using System;
namespace Aid.GeoInfo.ArcShape
{
	public class Projection
	{
		#region Field

		private string m_Name = "Transverse_Mercator";

		#endregion

		#region Static Field

		private static Projection m_TransverseMercator;

		#endregion

		#region Constructor
		static Projection()
		{
			m_TransverseMercator = new Projection("Transverse_Mercator");
		}

		public Projection(string name)
		{
			m_Name = name;
		}

		public Projection(string[] parameters)
		{
			// Exactly one element is accepted. Its name is unwrapped from quotes after surrounding
			// whitespace is trimmed.
			if (parameters.Length != 1)
				throw new ArgumentException("parameters");

			// Remove quote marks
			m_Name = parameters[0].Trim().Trim('"');
		}

		#endregion

		#region Static Property

		public static Projection TransverseMercator
		{
			get { return m_TransverseMercator; }
		}

		#endregion

		#region Property
		public string Name
		{
			get { return m_Name; }
		}
		#endregion

		public override string ToString()
		{
			return string.Format("PROJECTION[\"{0}\"]", m_Name);
		}
	}
}
