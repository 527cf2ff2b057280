/*
 * A datum made of a name and a spheroid. It is built either from ready objects, with null checks,
 * or from the two values decoded out of DATUM text, whose second value must itself decode to a
 * SPHEROID element. ToString writes the datum back as DATUM text.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	public class Datum : ArcShapeCoordinateSystemElement
	{
		#region プロパティ

		/// <summary>
		/// 測地系の名称
		/// </summary>
		public string m_Name;
		public string Name { get { return m_Name; } }

		/// <summary>
		/// 参照する楕円体
		/// </summary>
		public Spheroid m_Spheroid;
		public Spheroid Spheroid { get { return m_Spheroid; } } 

		#endregion
		#region コンストラクタ

		public Datum(string name, Spheroid spheroid)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
			if (spheroid == null) throw new ArgumentNullException("spheroid");
			m_Name = name;
			m_Spheroid = spheroid;
		}

		/// <summary>
		/// Expects a quoted name followed by a SPHEROID element; a wrong count or header throws
		/// ArgumentException.
		/// </summary>
		public Datum(string[] parameters)
		{
			if (parameters.Length != 2) throw new ArgumentException("parameters");
			for (int val = 0; val < parameters.Length; val++)
			{
				string header;
				string[] values;
				string param = parameters[val];

				if (val == 0)
				{
					m_Name = param.Trim().Trim('"');
				}
				else
				{
					DecodeArcShapeCoordinateSystemString(param, out header, out values);
					if (val == 1)
					{
						if (header == "SPHEROID")
						{
							m_Spheroid = new Spheroid(values);
						}
						else
						{
							throw new ArgumentException("parameters");
						}
					}
				}
			}
			// Catches a name that is empty after the quotes are trimmed, such as "".
			if (string.IsNullOrEmpty(m_Name)) throw new ArgumentException("parameters");
			if (m_Spheroid == null) throw new ArgumentException("parameters");
		} 

		#endregion
		#region メソッド

		public override string ToString()
		{
			return string.Format("DATUM[\"{0}\",{1}]", m_Name, m_Spheroid.ToString());
		} 

		#endregion
	}
}
