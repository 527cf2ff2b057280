/*
 * A geocentric coordinate system made of a name, a datum, a prime meridian and a linear unit. Its
 * string-array constructor receives the four top-level values of GEOCCS text in a fixed order. It
 * re-decodes each nested value, checks that value's keyword and hands its inner values to the
 * matching part's constructor. ToString nests each part's own text.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	public class GeocentricCoordinateSystem : ArcShapeCoordinateSystem
	{
		#region プロパティ

		/// <summary>
		/// 地理座標系の名称
		/// </summary>
		public string m_Name;
		public string Name { get { return m_Name; } }

		/// <summary>
		/// 測地系
		/// </summary>
		public Datum m_Datum;
		public Datum Datum { get { return m_Datum; } }

		/// <summary>
		/// 起点となる経線の情報
		/// </summary>
		public PrimeMeridian m_PrimeMeridian;
		public PrimeMeridian PrimeMeridian { get { return m_PrimeMeridian; } }

		/// <summary>
		/// 距離の単位
		/// </summary>
		public LinearUnit m_LinearUnit;
		public LinearUnit LinearUnit { get { return m_LinearUnit; } }

		#endregion
		#region コンストラクタ

		/// <summary>
		/// An empty name is rejected with ArgumentNullException, the same as a null one.
		/// </summary>
		public GeocentricCoordinateSystem(string name, Datum datum, PrimeMeridian primeMeridian, LinearUnit linearUnit)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
			if (datum == null) throw new ArgumentNullException("datum");
			if (primeMeridian == null) throw new ArgumentNullException("primeMeridian");
			if (linearUnit == null) throw new ArgumentNullException("linearUnit");
			m_Name = name;
			m_Datum = datum;
			m_PrimeMeridian = primeMeridian;
			m_LinearUnit = linearUnit;
		}

		public GeocentricCoordinateSystem(string[] parameters)
		{
			// For example, GEOCCS["G",DATUM[...],PRIMEM[...],UNIT[...]] gives exactly four values;
			// any other count throws.
			if (parameters.Length != 4) throw new ArgumentException("parameters");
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
					// Each nested value is decoded again here; its header must match its position
					// or the constructor throws.
					DecodeArcShapeCoordinateSystemString(param, out header, out values);

					switch (val)
					{
						case 1:
							if (header == "DATUM")
							{
								m_Datum = new Datum(values);
							}
							else
							{
								throw new ArgumentException("parameters");
							}
							break;
						case 2:
							if (header == "PRIMEM")
							{
								m_PrimeMeridian = new PrimeMeridian(values);
							}
							else
							{
								throw new ArgumentException("parameters");
							}
							break;
						case 3:
							{
								if (header == "UNIT")
								{
									m_LinearUnit = new LinearUnit(values);
								}
								else
								{
									throw new ArgumentException("parameters");
								}
								break;
							}
					}
				}
			}
			// A value that is not in position 1, 2 or 3 cannot leave its field null after the
			// loop, so these checks mainly catch an empty name.
			if (string.IsNullOrEmpty(m_Name)) throw new ArgumentException("parameters");
			if (m_Datum == null) throw new ArgumentException("parameters");
			if (m_PrimeMeridian == null) throw new ArgumentException("parameters");
			if (m_LinearUnit == null) throw new ArgumentException("parameters");
		}

		#endregion
		#region メソッド

		/// <summary>
		/// Each part's ToString writes its own bracketed element.
		/// </summary>
		public override string ToString()
		{
			return string.Format
			   (
				   "GEOCCS[\"{0}\",{1},{2},{3}]",
				   m_Name,
				   m_Datum.ToString(),
				   m_PrimeMeridian.ToString(),
				   m_LinearUnit.ToString()
			   );
		}

		#endregion
	}
}
