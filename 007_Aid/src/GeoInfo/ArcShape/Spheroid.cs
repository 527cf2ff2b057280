/*
 * Holds named reference ellipsoids, each defined by a semi-major axis and an inverse flattening,
 * and builds a fixed catalogue of them once, when the type is first used. The static constructor
 * creates every catalogue entry and stores it in its own static field, which the matching
 * read-only property returns. It also adds the same instance to a list, which Spheroids hands out
 * as a copied array. Flattening and SquaredEccentricity are derived from the stored inverse
 * flattening on each read, so each ellipsoid keeps only two numbers. A Spheroid can also be built
 * from three text parameters, and ToString writes its values back as a WKT SPHEROID clause.
 */
using System;
using System.Collections.Generic;
namespace Aid.GeoInfo.ArcShape
{
  /// <summary>
  /// 旧地球楕円体を示します。
  /// </summary>
  /// <remarks>楕円体情報は、GDAL からのコピーです。</remarks>
  public class Spheroid
  {
    /// <summary>
    /// The catalogue in registration order. Only the static constructor fills it, with 49 entries,
    /// one for each named static field below.
    /// </summary>
    private static List<Spheroid> m_Spheroids;

    /// <summary>
    /// Each named field holds the single shared instance for that ellipsoid. The static constructor
    /// assigns all of them before any property can be read, so none of these getters returns null.
    /// </summary>
    private static Spheroid m_Airy1830;
    private static Spheroid m_AiryModified1849;
    private static Spheroid m_AverageTerrestrialSystem1977;
    private static Spheroid m_AustralianNationalSpheroid;
    private static Spheroid m_Bessel1841;
    private static Spheroid m_BesselModified;
    private static Spheroid m_BesselNamibia;
    private static Spheroid m_Clarke1858;
    private static Spheroid m_Clarke1866;
    private static Spheroid m_Clarke1866Michigan;
    private static Spheroid m_Clarke1880;
    private static Spheroid m_Clarke1880Arc;
    private static Spheroid m_Clarke1880Benoit;
    private static Spheroid m_Clarke1880Ign;
    private static Spheroid m_Clarke1880Rgs;
    private static Spheroid m_Clarke1880Sga1922;
    private static Spheroid m_Everest1830Definition;
    private static Spheroid m_Everest1830Modified;
    private static Spheroid m_EverestAdjustment1937;
    private static Spheroid m_Everest1962Definition;
    private static Spheroid m_Everest1967Definition;
    private static Spheroid m_Everest1975Definition;
    private static Spheroid m_Everest1969Modified;
    private static Spheroid m_Fischer1960;
    private static Spheroid m_Fischer1968;
    private static Spheroid m_ModifiedFischer;
    private static Spheroid m_Gem10C;
    private static Spheroid m_Grs1967;
    private static Spheroid m_Grs1967Truncated;
    private static Spheroid m_Grs1980;
    private static Spheroid m_Helmert1906;
    private static Spheroid m_Hough1960;
    private static Spheroid m_IndonesianNationalSpheroid;
    private static Spheroid m_International1924;
    private static Spheroid m_International1967;
    private static Spheroid m_Krassowsky1940;
    private static Spheroid m_Nwl9D;
    private static Spheroid m_Nwl10D;
    private static Spheroid m_Osu86F;
    private static Spheroid m_Osu91A;
    private static Spheroid m_Plessis1817;
    private static Spheroid m_Sphere;
    private static Spheroid m_SphereArcInfo;
    private static Spheroid m_Struve1860;
    private static Spheroid m_Walbeck;
    private static Spheroid m_WarOffice;
    private static Spheroid m_Wgs1966;
    private static Spheroid m_Wgs1972;
    private static Spheroid m_Wgs1984;

    /// <summary>
    /// Airy 1830 を参照します。
    /// </summary>
    public static Spheroid Airy1830
    {
      // Airy1830 and AiryModified1849 share the inverse flattening 299.3249646 and differ only in
      // semi-major axis, 6377563.396 against 6377340.189, so they cannot be told apart by
      // flattening alone.
      get { return m_Airy1830; }
    }

    /// <summary>
    /// Airy Modified 1849 を参照します。
    /// </summary>
    public static Spheroid AiryModified1849
    {
      get { return m_AiryModified1849; }
    }

    /// <summary>
    /// Average Terrestrial System 1977 を参照します。
    /// </summary>
    public static Spheroid AverageTerrestrialSystem1977
    {
      get { return m_AverageTerrestrialSystem1977; }
    }

    /// <summary>
    /// Australian National Spheroid を参照します。
    /// </summary>
    public static Spheroid AustralianNationalSpheroid
    {
      get { return m_AustralianNationalSpheroid; }
    }

    /// <summary>
    /// Bessel 1841 を参照します。
    /// </summary>
    public static Spheroid Bessel1841
    {
      get { return m_Bessel1841; }
    }

    /// <summary>
    /// Bessel Modified を参照します。
    /// </summary>
    public static Spheroid BesselModified
    {
      get { return m_BesselModified; }
    }

    /// <summary>
    /// Bessel Namibia を参照します。
    /// </summary>
    public static Spheroid BesselNamibia
    {
      // The three Bessel entries share the inverse flattening 299.1528128. Their axes are
      // 6377397.155, 6377492.018 and 6377483.865.
      get { return m_BesselNamibia; }
    }

    /// <summary>
    /// Clarke 1858 を参照します。
    /// </summary>
    public static Spheroid Clarke1858
    {
      get { return m_Clarke1858; }
    }

    /// <summary>
    /// Clarke 1866 を参照します。
    /// </summary>
    public static Spheroid Clarke1866
    {
      get { return m_Clarke1866; }
    }

    /// <summary>
    /// Clarke 1866 (Michigan) を参照します。
    /// </summary>
    public static Spheroid Clarke1866Michigan
    {
      get { return m_Clarke1866Michigan; }
    }

    /// <summary>
    /// Clarke 1880 を参照します。
    /// </summary>
    public static Spheroid Clarke1880
    {
      get { return m_Clarke1880; }
    }

    /// <summary>
    /// Clarke 1880 (Arc) を参照します。
    /// </summary>
    public static Spheroid Clarke1880Arc
    {
      // Clarke1880Arc differs from Clarke1880 only in axis, 6378249.145 against 6378249.138. It
      // shares that axis with Clarke1880Rgs, but the two differ in inverse flattening:
      // 293.466307656 against 293.465.
      get { return m_Clarke1880Arc; }
    }

    /// <summary>
    /// Clarke 1880 (Benoit) を参照します。
    /// </summary>
    public static Spheroid Clarke1880Benoit
    {
      get { return m_Clarke1880Benoit; }
    }

    /// <summary>
    /// Clarke 1880 (IGN) を参照します。
    /// </summary>
    public static Spheroid Clarke1880Ign
    {
      // Clarke1880Ign and Clarke1880Sga1922 share the axis 6378249.2 and differ in inverse
      // flattening, 293.46602 against 293.46598.
      get { return m_Clarke1880Ign; }
    }

    /// <summary>
    /// Clarke 1880 (RGS) を参照します。
    /// </summary>
    public static Spheroid Clarke1880Rgs
    {
      get { return m_Clarke1880Rgs; }
    }

    /// <summary>
    /// Clarke 1880 (SGA 1922) を参照します。
    /// </summary>
    public static Spheroid Clarke1880Sga1922
    {
      get { return m_Clarke1880Sga1922; }
    }

    /// <summary>
    /// Everest (1830 Definition) を参照します。
    /// </summary>
    public static Spheroid Everest1830Definition
    {
      // The Everest entries all use the inverse flattening 300.8017, except the 1962 and 1975
      // definitions, which use 300.8017255. Their axes lie between 6377276.345 and 6377304.063.
      get { return m_Everest1830Definition; }
    }

    /// <summary>
    /// Everest 1830 Modified を参照します。
    /// </summary>
    public static Spheroid Everest1830Modified
    {
      get { return m_Everest1830Modified; }
    }

    /// <summary>
    ///  Everest Adjustment 1937 を参照します。
    /// </summary>
    public static Spheroid EverestAdjustment1937
    {
      get { return m_EverestAdjustment1937; }
    }

    /// <summary>
    /// Everest 1830 (1962 Definition) を参照します。
    /// </summary>
    public static Spheroid Everest1962Definition
    {
      get { return m_Everest1962Definition; }
    }

    /// <summary>
    /// Everest 1830 (1967 Definition) を参照します。
    /// </summary>
    public static Spheroid Everest1967Definition
    {
      get { return m_Everest1967Definition; }
    }

    /// <summary>
    /// Everest 1830 (1975 Definition) を参照します。
    /// </summary>
    public static Spheroid Everest1975Definition
    {
      get { return m_Everest1975Definition; }
    }

    /// <summary>
    /// Everest 1969 Modified を参照します。
    /// </summary>
    public static Spheroid Everest1969Modified
    {
      get { return m_Everest1969Modified; }
    }

    /// <summary>
    /// Fischer 1960 を参照します。
    /// </summary>
    public static Spheroid Fischer1960
    {
      // The three Fischer entries share the inverse flattening 298.3 and differ only in axis:
      // 6378166, 6378150 and 6378155.
      get { return m_Fischer1960; }
    }

    /// <summary>
    /// Fischer 1968 を参照します。
    /// </summary>
    public static Spheroid Fischer1968
    {
      get { return m_Fischer1968; }
    }

    /// <summary>
    /// Modified Fischer を参照します。
    /// </summary>
    public static Spheroid ModifiedFischer
    {
      get { return m_ModifiedFischer; }
    }

    /// <summary>
    /// GEM 10C を参照します。
    /// </summary>
    public static Spheroid Gem10C
    {
      // Gem10C holds the same two numbers as Grs1980 (6378137 and 298.257222101), so only Name
      // distinguishes these two instances.
      get { return m_Gem10C; }
    }

    /// <summary>
    /// GRS 1967 を参照します。
    /// </summary>
    public static Spheroid Grs1967
    {
      get { return m_Grs1967; }
    }

    /// <summary>
    /// GRS 1967 Truncated を参照します。
    /// </summary>
    public static Spheroid Grs1967Truncated
    {
      // Grs1967Truncated has the same values as International1967 and AustralianNationalSpheroid
      // (6378160 and 298.25). Grs1967 and IndonesianNationalSpheroid share that axis but use the
      // inverse flattenings 298.247167427 and 298.247.
      get { return m_Grs1967Truncated; }
    }

    /// <summary>
    /// GRS 1980 を参照します。
    /// </summary>
    public static Spheroid Grs1980
    {
      get { return m_Grs1980; }
    }

    /// <summary>
    /// Helmert 1906 を参照します。
    /// </summary>
    public static Spheroid Helmert1906
    {
      get { return m_Helmert1906; }
    }

    /// <summary>
    /// Hough 1960 を参照します。
    /// </summary>
    public static Spheroid Hough1960
    {
      get { return m_Hough1960; }
    }

    /// <summary>
    /// Indonesian National Spheroid を参照します。
    /// </summary>
    public static Spheroid IndonesianNationalSpheroid
    {
      get { return m_IndonesianNationalSpheroid; }
    }

    /// <summary>
    /// International 1924 を参照します。
    /// </summary>
    public static Spheroid International1924
    {
      // International1924 and Hough1960 share the inverse flattening 297, with axes 6378388 and
      // 6378270.
      get { return m_International1924; }
    }

    /// <summary>
    /// International 1967 を参照します。
    /// </summary>
    public static Spheroid International1967
    {
      get { return m_International1967; }
    }

    /// <summary>
    /// Krassowsky 1940 を参照します。
    /// </summary>
    public static Spheroid Krassowsky1940
    {
      // Krassowsky1940 and Helmert1906 use the same inverse flattening, 298.3, as the Fischer
      // entries, with axes 6378245 and 6378200.
      get { return m_Krassowsky1940; }
    }

    /// <summary>
    /// NWL 9D を参照します。
    /// </summary>
    public static Spheroid Nwl9D
    {
      // Nwl9D holds the same values as Wgs1966 (6378145 and 298.25), and Nwl10D the same as
      // Wgs1972 (6378135 and 298.26).
      get { return m_Nwl9D; }
    }

    /// <summary>
    /// NWL 10D を参照します。
    /// </summary>
    public static Spheroid Nwl10D
    {
      get { return m_Nwl10D; }
    }

    /// <summary>
    /// OSU 86F を参照します。
    /// </summary>
    public static Spheroid Osu86F
    {
      // Osu86F and Osu91A share the inverse flattening 298.25722, and their axes differ by 0.1.
      get { return m_Osu86F; }
    }

    /// <summary>
    /// OSU 91A を参照します。
    /// </summary>
    public static Spheroid Osu91A
    {
      get { return m_Osu91A; }
    }

    /// <summary>
    /// Plessis 1817 を参照します。
    /// </summary>
    public static Spheroid Plessis1817
    {
      get { return m_Plessis1817; }
    }

    /// <summary>
    /// Sphere を参照します。
    /// </summary>
    public static Spheroid Sphere
    {
      // Sphere and SphereArcInfo both have zero inverse flattening and differ only in radius,
      // 6371000 against 6370997.
      get { return m_Sphere; }
    }

    /// <summary>
    /// Sphere (ArcInfo) を参照します。
    /// </summary>
    public static Spheroid SphereArcInfo
    {
      get { return m_SphereArcInfo; }
    }

    /// <summary>
    /// Struve 1860 を参照します。
    /// </summary>
    public static Spheroid Struve1860
    {
      get { return m_Struve1860; }
    }

    /// <summary>
    /// Walbeck を参照します。
    /// </summary>
    public static Spheroid Walbeck
    {
      get { return m_Walbeck; }
    }

    /// <summary>
    /// War Office を参照します。
    /// </summary>
    public static Spheroid WarOffice
    {
      get { return m_WarOffice; }
    }

    /// <summary>
    /// WGS 1966 を参照します。
    /// </summary>
    public static Spheroid Wgs1966
    {
      get { return m_Wgs1966; }
    }

    /// <summary>
    /// WGS 1972 を参照します。
    /// </summary>
    public static Spheroid Wgs1972
    {
      get { return m_Wgs1972; }
    }

    /// <summary>
    /// WGS 1984 を参照します。
    /// </summary>
    public static Spheroid Wgs1984
    {
      // Wgs1984 matches Grs1980 in axis and differs only in inverse flattening, 298.257223563
      // against 298.257222101. Its two numbers are also the field initializers that every instance
      // starts from.
      get { return m_Wgs1984; }
    }

    /// <summary>
    /// Runs once, before the first use of the type, whether that use is a static property or either
    /// public constructor. All instances are built first and then added to the list in field
    /// declaration order, which is the order Spheroids returns. Every name given here is non-empty,
    /// so the name check in the constructor cannot throw during this setup.
    /// </summary>
    static Spheroid()
    {
      m_Spheroids = new List<Spheroid>();

      // Each entry passes the name used in the WKT output, then the semi-major axis, then the
      // inverse flattening. For Airy1830, Flattening reads back as 1 / 299.3249646 ≈ 0.00334085.
      m_Airy1830 = new Spheroid("Airy_1830", 6377563.396, 299.32496460000);
      m_AiryModified1849 = new Spheroid("Airy_Modified_1849", 6377340.189, 299.32496460000);
      m_AverageTerrestrialSystem1977 = new Spheroid("Average_Terrestrial_System_1977", 6378135.0, 298.257);
      m_AustralianNationalSpheroid = new Spheroid("Australian_National_Spheroid", 6378160.0, 298.25);
      m_Bessel1841 = new Spheroid("Bessel_1841", 6377397.155, 299.15281280000);
      m_BesselModified = new Spheroid("Bessel_Modified", 6377492.018, 299.15281280000);
      m_BesselNamibia = new Spheroid("Bessel_Namibia", 6377483.865, 299.15281280000);
      m_Clarke1858 = new Spheroid("Clarke_1858", 6378293.639, 294.26067636900);
      m_Clarke1866 = new Spheroid("Clarke_1866", 6378206.4, 294.97869820000);
      m_Clarke1866Michigan = new Spheroid("Clarke_1866_(Michigan)", 6378450.047, 294.97868467700);
      m_Clarke1880 = new Spheroid("Clarke_1880", 6378249.138, 293.46630765600);
      m_Clarke1880Arc = new Spheroid("Clarke_1880_(Arc)", 6378249.145, 293.46630765600);
      m_Clarke1880Benoit = new Spheroid("Clarke_1880_(Benoit)", 6378300.790, 293.46623457100);
      m_Clarke1880Ign = new Spheroid("Clarke_1880_(IGN)", 6378249.200, 293.46602);
      m_Clarke1880Rgs = new Spheroid("Clarke_1880_(RGS)", 6378249.145, 293.46500);
      m_Clarke1880Sga1922 = new Spheroid("Clarke_1880_(SGA_1922)", 6378249.200, 293.46598);
      m_Everest1830Definition = new Spheroid("Everest_(1830_Definition)", 6377299.360, 300.8017);
      m_Everest1830Modified = new Spheroid("Everest_1830_Modified", 6377304.063, 300.8017);
      m_EverestAdjustment1937 = new Spheroid("Everest_Adjustment_1937", 6377276.345, 300.8017);
      m_Everest1962Definition = new Spheroid("Everest_1830_(1962_Definition)", 6377301.243, 300.8017255);
      m_Everest1967Definition = new Spheroid("Everest_1830_(1967_Definition)", 6377298.556, 300.8017);
      m_Everest1975Definition = new Spheroid("Everest_1830_(1975_Definition)", 6377299.151, 300.8017255);
      m_Everest1969Modified = new Spheroid("Everest_1969_Modified", 6377295.664, 300.8017);
      m_Fischer1960 = new Spheroid("Fischer_1960", 6378166.0, 298.3);
      m_Fischer1968 = new Spheroid("Fischer_1968", 6378150.0, 298.3);
      m_ModifiedFischer = new Spheroid("Modified_Fischer", 6378155.0, 298.3);
      m_Gem10C = new Spheroid("GEM_10C", 6378137.0, 298.257222101);
      m_Grs1967 = new Spheroid("GRS_1967", 6378160.000, 298.247167427);
      m_Grs1967Truncated = new Spheroid("GRS_1967_Truncated", 6378160.000, 298.250000000);
      m_Grs1980 = new Spheroid("GRS_1980", 6378137.0, 298.257222101);
      m_Helmert1906 = new Spheroid("Helmert_1906", 6378200.000, 298.300000000);
      m_Hough1960 = new Spheroid("Hough_1960", 6378270.000, 297.000000000);
      m_IndonesianNationalSpheroid = new Spheroid("Indonesian_National_Spheroid", 6378160.000, 298.247000000);
      m_International1924 = new Spheroid("International_1924", 6378388.000, 297.000000000);
      m_International1967 = new Spheroid("International_1967", 6378160.000, 298.25000);
      m_Krassowsky1940 = new Spheroid("Krassowsky_1940", 6378245.000, 298.300000000);
      m_Nwl9D = new Spheroid("NWL_9D", 6378145.000, 298.25);
      m_Nwl10D = new Spheroid("NWL_10D", 6378135.000, 298.26);
      m_Osu86F = new Spheroid("OSU_86F", 6378136.200, 298.2572200);
      m_Osu91A = new Spheroid("OSU_91A", 6378136.300, 298.2572200);
      m_Plessis1817 = new Spheroid("Plessis_1817", 6376523.000, 308.64000);
      // An inverse flattening of zero marks a sphere; Flattening and SquaredEccentricity then
      // return zero.
      m_Sphere = new Spheroid("Sphere", 6371000.000, 0.000000000);
      m_SphereArcInfo = new Spheroid("Sphere_(ArcInfo)", 6370997.000, 0.000000000);
      m_Struve1860 = new Spheroid("Struve_1860", 6378298.300, 294.730000000);
      m_Walbeck = new Spheroid("Walbeck", 6376896.000, 302.78000000);
      m_WarOffice = new Spheroid("War_Office", 6378300.000, 296.000000000);
      m_Wgs1966 = new Spheroid("WGS_1966", 6378145.000, 298.25);
      m_Wgs1972 = new Spheroid("WGS_1972", 6378135.000, 298.26);
      m_Wgs1984 = new Spheroid("WGS_1984", 6378137.0, 298.257223563);

      // The already-built instances are added, not new ones. Each list element is therefore the
      // same object that its property returns, so reference comparison between the two works.
      m_Spheroids.Add(m_Airy1830);
      m_Spheroids.Add(m_AiryModified1849);
      m_Spheroids.Add(m_AverageTerrestrialSystem1977);
      m_Spheroids.Add(m_AustralianNationalSpheroid);
      m_Spheroids.Add(m_Bessel1841);
      m_Spheroids.Add(m_BesselModified);
      m_Spheroids.Add(m_BesselNamibia);
      m_Spheroids.Add(m_Clarke1858);
      m_Spheroids.Add(m_Clarke1866);
      m_Spheroids.Add(m_Clarke1866Michigan);
      m_Spheroids.Add(m_Clarke1880);
      m_Spheroids.Add(m_Clarke1880Arc);
      m_Spheroids.Add(m_Clarke1880Benoit);
      m_Spheroids.Add(m_Clarke1880Ign);
      m_Spheroids.Add(m_Clarke1880Rgs);
      m_Spheroids.Add(m_Clarke1880Sga1922);
      m_Spheroids.Add(m_Everest1830Definition);
      m_Spheroids.Add(m_Everest1830Modified);
      m_Spheroids.Add(m_EverestAdjustment1937);
      m_Spheroids.Add(m_Everest1962Definition);
      m_Spheroids.Add(m_Everest1967Definition);
      m_Spheroids.Add(m_Everest1975Definition);
      m_Spheroids.Add(m_Everest1969Modified);
      m_Spheroids.Add(m_Fischer1960);
      m_Spheroids.Add(m_Fischer1968);
      m_Spheroids.Add(m_ModifiedFischer);
      m_Spheroids.Add(m_Gem10C);
      m_Spheroids.Add(m_Grs1967);
      m_Spheroids.Add(m_Grs1967Truncated);
      m_Spheroids.Add(m_Grs1980);
      m_Spheroids.Add(m_Helmert1906);
      m_Spheroids.Add(m_Hough1960);
      m_Spheroids.Add(m_IndonesianNationalSpheroid);
      m_Spheroids.Add(m_International1924);
      m_Spheroids.Add(m_International1967);
      m_Spheroids.Add(m_Krassowsky1940);
      m_Spheroids.Add(m_Nwl9D);
      m_Spheroids.Add(m_Nwl10D);
      m_Spheroids.Add(m_Osu86F);
      m_Spheroids.Add(m_Osu91A);
      m_Spheroids.Add(m_Plessis1817);
      m_Spheroids.Add(m_Sphere);
      m_Spheroids.Add(m_SphereArcInfo);
      m_Spheroids.Add(m_Struve1860);
      m_Spheroids.Add(m_Walbeck);
      m_Spheroids.Add(m_WarOffice);
      m_Spheroids.Add(m_Wgs1966);
      m_Spheroids.Add(m_Wgs1972);
      m_Spheroids.Add(m_Wgs1984);
    }

    /// <summary>
    /// 既知の地球楕円体の一覧を参照します。
    /// </summary>
    public Spheroid[] Spheroids
    {
      // This is an instance property even though it reads only static data, so a caller needs some
      // Spheroid, such as Spheroid.Wgs1984, to reach it. Each read copies the list into a new
      // 49-element array. Replacing or reordering elements of that array leaves the catalogue
      // unchanged, but the elements themselves are the shared instances.
      get
      {
        var spheroids = new Spheroid[m_Spheroids.Count];
        m_Spheroids.CopyTo(spheroids, 0);
        return spheroids;
      }
    }

    /// <summary>
    /// 楕円体名を参照します。
    /// </summary>
    public string Name
    {
      get { return m_Name; }
    }
    /// <summary>
    /// Both constructors overwrite this, so this initial name never survives construction.
    /// </summary>
    private string m_Name = "WGS_1984";

    /// <summary>
    /// 半径を参照します。
    /// </summary>
    public double SemiMajorAxis
    {
      get { return m_SemiMajorAxis; }
    }
    /// <summary>
    /// The string-array constructor keeps this value when its second parameter is not a number.
    /// </summary>
    private double m_SemiMajorAxis = 6378137.0;

    /// <summary>
    /// 偏平率の逆数を参照します。
    /// </summary>
    public double InverseFlattening
    {
      get { return m_InverseFlattening; }
    }
    /// <summary>
    /// Zero is allowed and stands for a sphere. No constructor checks this value, so any other
    /// number, negative ones included, is stored as given. The string-array constructor keeps this
    /// default when its third parameter is not a number.
    /// </summary>
    private double m_InverseFlattening = 298.257223563;

    /// <summary>
    /// 偏平率を参照します。
    /// </summary>
    public double Flattening
    {
      // The zero test is needed because 1.0 / 0.0 in double arithmetic is positive infinity, which
      // would make SquaredEccentricity infinity times negative infinity. For WGS 1984, 1 /
      // 298.257223563 ≈ 0.0033528107.
      get { return m_InverseFlattening == 0.0 ? 0.0 : 1.0 / m_InverseFlattening; }
    }

    /// <summary>
    /// 離心率の２乗を参照します。
    /// </summary>
    public double SquaredEccentricity
    {
      // Uses e² = f(2 − f), which equals (a² − b²) / a² with the semi-minor axis b = a(1 − f), so
      // no b needs to be stored. For WGS 1984, f ≈ 0.0033528107 gives e² ≈ 0.0066943800.
      get { return Flattening * (2.0 - Flattening); }
    }

    /// <summary>
    /// 地球楕円体情報を初期化します。
    /// </summary>
    /// <param name="name">名前</param>
    /// <param name="semiMajorAxis">半径</param>
    /// <param name="inverseFlattening">偏平率の逆数</param>
    public Spheroid(string name, double semiMajorAxis, double inverseFlattening)
    {
      // A null or empty name throws ArgumentException with "name" as its message. A name of only
      // spaces passes, and neither the axis nor the inverse flattening is checked.
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentException("name");
      }
      m_Name = name;
      m_SemiMajorAxis = semiMajorAxis;
      m_InverseFlattening = inverseFlattening;
    }

    /// <summary>
    /// parameters を解析し、地球楕円体情報を初期化します。
    /// </summary>
    /// <param name="parameters"></param>
    public Spheroid(string[] parameters)
    {
      // Exactly three parameters are expected, in the order name, semi-major axis, inverse
      // flattening. Any other count throws ArgumentException.
      if (parameters.Length != 3)
      {
        throw new ArgumentException("parameters");
      }

      // Outer whitespace is removed first and then double quotes, so the text "GRS_1980" in quotes
      // and with surrounding spaces becomes GRS_1980.
      m_Name = parameters[0].Trim().Trim(new char[] { '"' });
      try
      {
        // The invariant culture means the decimal separator must be a period, so "6378137,5" does
        // not parse as 6378137.5. Text that is not a number raises FormatException, which is
        // swallowed, leaving the default axis in place.
        m_SemiMajorAxis = System.Convert.ToDouble(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
      }
      catch (FormatException)
      { }
      try
      {
        // The same fallback applies here. If both numbers are "abc", the result is a spheroid with
        // the given name and the WGS 1984 values from the field initializers.
        m_InverseFlattening = System.Convert.ToDouble(parameters[2], System.Globalization.CultureInfo.InvariantCulture);
      }
      catch (FormatException)
      { }
    }

    /// <summary>
    /// 現在のオブジェクトを表す、WKT 文字列を返します。
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Numbers are formatted with the invariant culture, so the text keeps the usual WKT form.
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "SPHEROID[\"{0}\",{1},{2}]",
                           m_Name,
                           m_SemiMajorAxis,
                           m_InverseFlattening);
    }
  }
}
