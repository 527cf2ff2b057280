/*
 * A geographic coordinate system made of a name, a datum, a prime meridian and an angular unit.
 * The static constructor creates the shared WGS_1984 and GRS_1980 systems from the shared
 * Spheroid, PrimeMeridian and AngularUnit instances. The string-array constructor parses the four
 * top-level values of GEOGCS text in the same fixed order as the geocentric type. The only
 * difference is that the fourth value becomes an AngularUnit.
 */
using System;

namespace Aid.GeoInfo.ArcShape
{
	public class GeographicCoordinateSystem : ArcShapeCoordinateSystem
	{
		#region プロパティ

		private static GeographicCoordinateSystem m_Wgs1984;
		public static GeographicCoordinateSystem Wgs1984 { get { return m_Wgs1984; } }

		private static GeographicCoordinateSystem m_Grs1980;
		public static GeographicCoordinateSystem Grs1980 { get { return m_Grs1980; } }

		/// <summary>
		/// 地理座標系の名称
		/// </summary>
		private string m_Name;
		public string Name
		{
			get { return m_Name; }
		}

		/// <summary>
		/// 測地系
		/// </summary>
		private Datum m_Datum;
		public Datum Datum
		{
			get { return m_Datum; }
		}

		/// <summary>
		/// 起点となる経線の情報
		/// </summary>
		private PrimeMeridian m_PrimeMeridian;
		public PrimeMeridian PrimeMeridian
		{
			get { return m_PrimeMeridian; }
		}

		/// <summary>
		/// 角度の単位
		/// </summary>
		private AngularUnit m_AngularUnit;
		public AngularUnit AngularUnit
		{
			get { return m_AngularUnit; }
		}

		#endregion
		#region コンストラクタ
		/// <summary>
		/// Each shared system gets its own Datum named like the system. The Spheroid, PrimeMeridian
		/// and AngularUnit statics are read here, so their own static constructors run first.
		/// </summary>
		static GeographicCoordinateSystem()
		{
			m_Wgs1984 = new GeographicCoordinateSystem
				(
					"WGS_1984",
					new Datum("WGS_1984", Spheroid.Wgs1984),
					PrimeMeridian.Greenwich,
					AngularUnit.DecimalDegree
				);

			m_Grs1980 = new GeographicCoordinateSystem
				(
					"GRS_1980",
					new Datum("GRS_1980", Spheroid.Grs1980),
					PrimeMeridian.Greenwich,
					AngularUnit.DecimalDegree
				);
		}

		/// <summary>
		/// An empty name throws ArgumentNullException even though it is not null.
		/// </summary>
		public GeographicCoordinateSystem(string name, Datum datum, PrimeMeridian primeMeridian, AngularUnit angularUnit)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
			if (datum == null) throw new ArgumentNullException("datum");
			if (primeMeridian == null) throw new ArgumentNullException("primeMeridian");
			if (angularUnit == null) throw new ArgumentNullException("angularUnit");
			m_Name = name;
			m_Datum = datum;
			m_PrimeMeridian = primeMeridian;
			m_AngularUnit = angularUnit;
		}

		/// <summary>
		/// 地理座標系を指定のパラメータから初期化する
		/// </summary>
		/// <param name="parameters">地理座標系情報</param>
		public GeographicCoordinateSystem(string[] parameters)
		{
			// Expects the name, DATUM, PRIMEM and UNIT values in that order, for example from
			// GEOGCS["G",DATUM[...],PRIMEM[...],UNIT[...]].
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
					// Each nested value is decoded again, and its own header must match its
					// position.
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
									// AngularUnit falls back to a factor of 1.0 when its text
									// cannot be parsed, so a bad factor does not throw here.
									m_AngularUnit = new AngularUnit(values);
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
			// Catches a name that is empty after trimming; the part fields are set or have already
			// thrown in the loop.
			if (string.IsNullOrEmpty(m_Name)) throw new ArgumentException("parameters");
			if (m_Datum == null) throw new ArgumentException("parameters");
			if (m_PrimeMeridian == null) throw new ArgumentException("parameters");
			if (m_AngularUnit == null) throw new ArgumentException("parameters");
		}
		#endregion
		#region メソッド

		/// <summary>
		/// Builds GEOGCS text by nesting each part's own text.
		/// </summary>
		public override string ToString()
		{
			return string.Format
			   (
				   "GEOGCS[\"{0}\",{1},{2},{3}]",
				   m_Name,
				   m_Datum.ToString(),
				   m_PrimeMeridian.ToString(),
				   m_AngularUnit.ToString()
			   );
		}

		#endregion
	}
}
