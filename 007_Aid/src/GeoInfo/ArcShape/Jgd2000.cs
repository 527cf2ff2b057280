/*
 * Provides the 19 zones of the JGD2000 plane coordinate system as shared instances. Each zone
 * pairs a zone number and a caption with its own Transverse Mercator projected system. All zones
 * share one geographic coordinate system on the GRS 1980 spheroid. Zones differ only in latitude
 * of origin and central meridian. The static constructor builds everything, and Zone(n) returns
 * zone n by 1-based lookup.
 */
using System;
using System.Collections.Generic;

namespace Aid.GeoInfo.ArcShape
{
	public class Jgd2000
	{
		#region プロパティ

		/// <summary>
		/// One shared geographic system that every zone's projected system refers to.
		/// </summary>
		private static GeographicCoordinateSystem m_GeographicCoordinateSystem;
		public static GeographicCoordinateSystem GeographicCoordinateSystem
		{
			get { return m_GeographicCoordinateSystem; }
		}

		/// <summary>
		/// 2000年日本測地系座標系のゾーン番号
		/// </summary>
		public int ZoneNum;

		/// <summary>
		/// 2000年日本測地系座標系のゾーンリスト
		/// </summary>
		private static List<Jgd2000> m_Zones;

		/// <summary>
		/// 2000年日本測地系座標系のキャプション
		/// </summary>
		public string Caption;

		/// <summary>
		/// 2000年日本測地系の投影法情報
		/// </summary>
		public ProjectedCoordinateSystem ProjectedCoordinateSystem;

		/// <summary>
		/// 系第Ⅰ系
		/// </summary>
		private static Jgd2000 m_Zone1;
		public static Jgd2000 Zone1 { get { return m_Zone1; } }

		/// <summary>
		/// 系第Ⅱ系
		/// </summary>
		private static Jgd2000 m_Zone2;
		public static Jgd2000 Zone2 { get { return m_Zone2; } }

		/// <summary>
		/// 系第Ⅲ系
		/// </summary>
		private static Jgd2000 m_Zone3;
		public static Jgd2000 Zone3 { get { return m_Zone3; } }

		/// <summary>
		/// 系第Ⅳ系
		/// </summary>
		private static Jgd2000 m_Zone4;
		public static Jgd2000 Zone4 { get { return m_Zone4; } }

		/// <summary>
		/// 系第Ⅴ系
		/// </summary>
		private static Jgd2000 m_Zone5;
		public static Jgd2000 Zone5 { get { return m_Zone5; } }

		/// <summary>
		/// 系第Ⅵ系
		/// </summary>
		private static Jgd2000 m_Zone6;
		public static Jgd2000 Zone6 { get { return m_Zone6; } }

		/// <summary>
		/// 系第Ⅶ系
		/// </summary>
		private static Jgd2000 m_Zone7;
		public static Jgd2000 Zone7 { get { return m_Zone7; } }

		/// <summary>
		/// 系第Ⅷ系
		/// </summary>
		private static Jgd2000 m_Zone8;
		public static Jgd2000 Zone8 { get { return m_Zone8; } }

		/// <summary>
		/// 系第Ⅸ系
		/// </summary>
		private static Jgd2000 m_Zone9;
		public static Jgd2000 Zone9 { get { return m_Zone9; } }

		/// <summary>
		/// 系第Ⅹ系
		/// </summary>
		private static Jgd2000 m_Zone10;
		public static Jgd2000 Zone10 { get { return m_Zone10; } }

		/// <summary>
		/// 系第Ⅺ系
		/// </summary>
		private static Jgd2000 m_Zone11;
		public static Jgd2000 Zone11 { get { return m_Zone11; } }

		/// <summary>
		/// 系第Ⅻ系
		/// </summary>
		private static Jgd2000 m_Zone12;
		public static Jgd2000 Zone12 { get { return m_Zone12; } }

		/// <summary>
		/// 系第ⅩIII系
		/// </summary>
		private static Jgd2000 m_Zone13;
		public static Jgd2000 Zone13 { get { return m_Zone13; } }

		/// <summary>
		/// 系第ⅩIV系
		/// </summary>
		private static Jgd2000 m_Zone14;
		public static Jgd2000 Zone14 { get { return m_Zone14; } }

		/// <summary>
		/// 系第ⅩV系
		/// </summary>
		private static Jgd2000 m_Zone15;
		public static Jgd2000 Zone15 { get { return m_Zone15; } }

		/// <summary>
		/// 系第ⅩVI系
		/// </summary>
		private static Jgd2000 m_Zone16;
		public static Jgd2000 Zone16 { get { return m_Zone16; } }

		/// <summary>
		/// 系第ⅩⅦ系
		/// </summary>
		private static Jgd2000 m_Zone17;
		public static Jgd2000 Zone17 { get { return m_Zone17; } }

		/// <summary>
		/// 系第XVIII系
		/// </summary>
		private static Jgd2000 m_Zone18;
		public static Jgd2000 Zone18 { get { return m_Zone18; } }

		/// <summary>
		/// 系第XIX系
		/// </summary>
		private static Jgd2000 m_Zone19;
		public static Jgd2000 Zone19 { get { return m_Zone19; } }

		#endregion
		#region コンストラクタ

		static Jgd2000()
		{
			// The capacity matches the 19 zones added below; the list index is the zone number
			// minus one.
			m_Zones = new List<Jgd2000>(19);
			// Must be assigned before the zones are built, because each zone's constructor calls
			// CreateProjectedCoordinateSystem, which reads this field; moving it later would pass
			// null to every zone.
			m_GeographicCoordinateSystem = new GeographicCoordinateSystem
			(
				"GCS_JGD_2000",
				new Datum("JGD_2000", Spheroid.Grs1980),
				PrimeMeridian.Greenwich,
				AngularUnit.DecimalDegree
			);

			// The arguments are zone number, latitude of origin and central meridian in decimal
			// degrees, then a caption naming the covered area. For example, zone 1 has its origin
			// at 33.0 N, 129.5 E.
			m_Zone1 = new Jgd2000(1, 33.0, 129.5, "長崎、鹿児島の一部(北緯32度～27度、東経128度18分～130度の区域(奄美群島は東経130度13分まで含)の島、環礁及び岩礁を含む。)");
			m_Zone2 = new Jgd2000(2, 33.0, 131.0, "福岡、佐賀、熊本、大分、宮崎、鹿児島（除：第1系に該当する区域）");
			// Central meridians at whole minutes appear as repeating decimals; for example,
			// 132.166666666667 is about 132 degrees 10 minutes.
			m_Zone3 = new Jgd2000(3, 36.0, 132.166666666667, "山口、島根、広島");
			m_Zone4 = new Jgd2000(4, 33.0, 133.5, "香川、愛媛、徳島、高知");
			m_Zone5 = new Jgd2000(5, 36.0, 134.333333333334, "兵庫、鳥取、岡山");
			m_Zone6 = new Jgd2000(6, 36.0, 136.0, "京府、大阪府、福井、滋賀、三重、奈良、和歌山");
			m_Zone7 = new Jgd2000(7, 36.0, 137.166666666667, "石川、富山、岐阜、愛知");
			m_Zone8 = new Jgd2000(8, 36.0, 138.5, "新潟、長野、山梨、静岡");
			m_Zone9 = new Jgd2000(9, 36.0, 139.833333333334, "東京(除：第14、18系、19系の区域)、福島、栃木、茨城、埼玉、千葉、群馬、神祭川");
			m_Zone10 = new Jgd2000(10, 40.0, 140.833333333334, "青森、秋田、山形、岩手、宮城");
			m_Zone11 = new Jgd2000(11, 44.0, 140.25, "小樽、函館、伊達、胆振支庁の有珠郡と虻田郡、檜山支庁、後志支庁、渡島支庁");
			m_Zone12 = new Jgd2000(12, 44.0, 142.25, "札幌、旭川、稚内、留萌、美唄、夕張、岩見沢、苫小牧、室蘭、士別、名寄、芦別、赤平、三笠、滝川、砂川、江別、千歳、歌志内、深川、紋別、富良野、登別、恵庭、北広島、石狩、石狩支庁、網走支庁のうち紋別郡、上川支庁、宗谷支庁、日高支庁、胆振支庁（除：有珠郡と虻田郡）、空知支庁、留萌支庁");
			m_Zone13 = new Jgd2000(13, 44.0, 144.25, "北見、帯広、釧路、網走、根室、根室支庁、釧路支庁、網走支庁（除：紋別郡）、十勝支庁");
			m_Zone14 = new Jgd2000(14, 26.0, 142.0, "東京(北緯28度以南で東経140度30分～143度の区域)");
			m_Zone15 = new Jgd2000(15, 26.0, 127.5, "沖縄(東経126度～東経130度の区域)");
			m_Zone16 = new Jgd2000(16, 26.0, 124, "沖縄(東経126度より西の区域)");
			m_Zone17 = new Jgd2000(17, 26.0, 131.0, "沖縄(東経130度より東の区域)");
			m_Zone18 = new Jgd2000(18, 20.0, 136.0, "東京(北緯28度より南で東経140度30分より西の区域)");
			m_Zone19 = new Jgd2000(19, 26.0, 154.0, "東京(北緯28度より南で東経143度より東の区域)");

			// The add order defines the lookup in Zone, so it must stay 1 through 19.
			m_Zones.Add(m_Zone1);
			m_Zones.Add(m_Zone2);
			m_Zones.Add(m_Zone3);
			m_Zones.Add(m_Zone4);
			m_Zones.Add(m_Zone5);
			m_Zones.Add(m_Zone6);
			m_Zones.Add(m_Zone7);
			m_Zones.Add(m_Zone8);
			m_Zones.Add(m_Zone9);
			m_Zones.Add(m_Zone10);
			m_Zones.Add(m_Zone11);
			m_Zones.Add(m_Zone12);
			m_Zones.Add(m_Zone13);
			m_Zones.Add(m_Zone14);
			m_Zones.Add(m_Zone15);
			m_Zones.Add(m_Zone16);
			m_Zones.Add(m_Zone17);
			m_Zones.Add(m_Zone18);
			m_Zones.Add(m_Zone19);
		}

		#endregion
		#region メソッド

		/// <summary>
		/// ゾーン番号から2000年日本測地系投影法情報を取得する
		/// </summary>
		/// <param name="zoneNumber">取得するゾーン情報</param>
		/// <returns>JGD2000の投影法情報</returns>
		public static Jgd2000 Zone(int zoneNumber)
		{
			// Valid numbers are 1 to 19. For example, 0 or 20 throws, and Zone(9) returns
			// m_Zones[8], which is Zone9.
			if (zoneNumber < 1 || zoneNumber > m_Zones.Count)
			{
				throw new ArgumentException("zoneNumber");
			}
			return m_Zones[zoneNumber - 1];
		}

		/// <summary>
		/// 2000年日本測地系座標系を作成する
		/// </summary>
		/// <param name="zoneNumber">ゾーン番号</param>
		/// <param name="latitudeOfOrigin">原点緯度</param>
		/// <param name="centralMeridian">中央経線</param>
		/// <returns>2000年日本測地系投影法情報</returns>
		private static ProjectedCoordinateSystem CreateProjectedCoordinateSystem(int zoneNumber, double latitudeOfOrigin, double centralMeridian)
		{
			// For example, zone 9 is named JGD2000_Japan_Zone_9.
			string name = string.Format("JGD2000_Japan_Zone_{0}", zoneNumber);
			List<Parameter> parameters = new List<Parameter>();
			// False easting, false northing and the 0.9999 scale factor are the same for every
			// zone; only the central meridian and latitude of origin change.
			parameters.Add(new Parameter("False_Easting", 0.0));
			parameters.Add(new Parameter("False_Northing", 0.0));
			parameters.Add(new Parameter("Central_Meridian", centralMeridian));
			parameters.Add(new Parameter("Scale_Factor", 0.9999));
			parameters.Add(new Parameter("Latitude_of_Origin", latitudeOfOrigin));
			// Every zone uses Transverse Mercator with meters as the linear unit.
			return new ProjectedCoordinateSystem(name, m_GeographicCoordinateSystem, Projection.TransverseMercator, parameters, LinearUnit.Meter);
		}

		/// <summary>
		/// The constructor is private, so the 19 static zones are the only instances.
		/// </summary>
		private Jgd2000(int zoneNumber, double latitudeOfOrigin, double centralMeridian, string caption)
		{
			ZoneNum = zoneNumber;
			Caption = caption;
			// Each zone gets its own ProjectedCoordinateSystem object; only the geographic system
			// is shared.
			ProjectedCoordinateSystem = CreateProjectedCoordinateSystem(zoneNumber, latitudeOfOrigin, centralMeridian);
		}

		#endregion
	}
}
