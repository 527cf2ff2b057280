/*
 * Provides a fixed catalogue of named reference ellipsoids, each holding an equatorial radius and
 * an eccentricity squared. The static constructor builds every instance once, registers each under
 * its Name in a dictionary for FromName, and sets Default to the WGS-84 entry. The static
 * properties hand out those same shared instances, so the catalogue is fixed after type
 * initialisation. Default is mutable process-wide state, and UtmPoint.ToLatLonPoint() without an
 * argument reads it, so changing it affects every later default conversion.
 */
namespace Aid.GeoInfo
{
	#region using

	using System;
	using System.Runtime.Serialization;
	using System.Collections.Generic;

	#endregion using

    [DataContract]
    public class RefEllipsoid
    {
		#region static

		/// <summary>
		/// Name-keyed lookup behind FromName. It uses the default string comparer, so keys match
		/// only exactly and case-sensitively.
		/// </summary>
		private static Dictionary<string, RefEllipsoid> _RefEllipsoids;

        /// <summary>
        /// Backing fields for the read-only catalogue properties. Each holds the single instance
        /// created in the static constructor, and the dictionary refers to the same objects.
        /// </summary>
        private static RefEllipsoid _Airy;
        private static RefEllipsoid _AustralianNational;
        private static RefEllipsoid _Bessel1841;
        private static RefEllipsoid _Bessel1841Nambia;
        private static RefEllipsoid _Clarke1866;
        private static RefEllipsoid _Clarke1880;
        private static RefEllipsoid _Everest;
        private static RefEllipsoid _Fischer1960Mercury;
        private static RefEllipsoid _Fischer1968;
        private static RefEllipsoid _Grs1967;
        private static RefEllipsoid _Grs1980;
        private static RefEllipsoid _Helmert1906;
        private static RefEllipsoid _Hough;
        private static RefEllipsoid _International;
        private static RefEllipsoid _Krassovsky;
        private static RefEllipsoid _ModifiedAiry;
        private static RefEllipsoid _ModifiedEverest;
        private static RefEllipsoid _ModifiedFischer1960;
        private static RefEllipsoid _SouthAmerican1969;
        private static RefEllipsoid _Wgs60;
        private static RefEllipsoid _Wgs66;
        private static RefEllipsoid _Wgs72;
        private static RefEllipsoid _Wgs84;


        /// <summary>
        /// Ellipsoid used by parameterless conversions. It starts as the WGS-84 instance and can be
        /// replaced through the Default setter. Nothing here checks for null; a null here makes
        /// UtmPoint.ToLatLonPoint() throw ArgumentNullException.
        /// </summary>
        private static RefEllipsoid _Default;

        /// <summary>
        /// Runs once before first use of the type. The dictionary must exist before the Add calls,
        /// and the instances must be built before their Name is read as a key.
        /// </summary>
        static RefEllipsoid()
        {
			_RefEllipsoids = new Dictionary<string, RefEllipsoid>();

            // Each instance gets a display name, equatorial radius and eccentricity squared, in
            // constructor order.
            _Airy = new RefEllipsoid("Airy", 6377563.0, 0.00667054);
            _AustralianNational = new RefEllipsoid("AustralianNational", 6378160.0, 0.006694542);
            _Bessel1841 = new RefEllipsoid("Bessel 1841", 6377397.0, 0.006674372);
            _Bessel1841Nambia = new RefEllipsoid("Bessel 1841(Nambia)", 6377484.0, 0.006674372);
            _Clarke1866 = new RefEllipsoid("Clarke 1866", 6378206.0, 0.006768658);
            _Clarke1880 = new RefEllipsoid("Clarke 1880", 6378249.0, 0.006803511);
            _Everest = new RefEllipsoid("Everest", 6377276.0, 0.006637847);
            _Fischer1960Mercury = new RefEllipsoid("Fischer 1960 (Mercury)", 6378166.0, 0.006693422);
            _Fischer1968 = new RefEllipsoid("Fischer 1968", 6378150.0, 0.006693422);
            _Grs1967 = new RefEllipsoid("GRS 1967", 6378160.0, 0.006694605);
            // GRS 1980 carries the same two numbers as WGS-84 but is a separate object, so a
            // reference comparison between them is false.
            _Grs1980 = new RefEllipsoid("GRS 1980", 6378137.0, 0.00669438);
            _Helmert1906 = new RefEllipsoid("Helmert 1906", 6378200.0, 0.006693422);

            _Hough = new RefEllipsoid("Hough", 6378270.0, 0.00672267);
            _International = new RefEllipsoid("International", 6378388.0, 0.00672267);
            _Krassovsky = new RefEllipsoid("Krassovsky", 6378245.0, 0.006693422);
            _ModifiedAiry = new RefEllipsoid("Modified Airy", 6377340.0, 0.00667054);
            _ModifiedEverest = new RefEllipsoid("Modified Everest", 6377304.0, 0.006637847);
            _ModifiedFischer1960 = new RefEllipsoid("Modified Fischer 1960", 6378155.0, 0.006693422);
            _SouthAmerican1969 = new RefEllipsoid("South American 1969", 6378160.0, 0.006694542);
            _Wgs60 = new RefEllipsoid("WGS 60", 6378165.0, 0.006693422);
            _Wgs66 = new RefEllipsoid("WGS 66", 6378145.0, 0.006694542);
            _Wgs72 = new RefEllipsoid("WGS-72", 6378135.0, 0.006694318);
            _Wgs84 = new RefEllipsoid("WGS-84", 6378137.0, 0.00669438);

			// Dictionary.Add throws ArgumentException on a repeated key, so every name must stay
			// unique. A new ellipsoid needs both a construction line and a matching Add to be
			// reachable through FromName.
			_RefEllipsoids.Add(_Airy.Name, _Airy);
			_RefEllipsoids.Add(_AustralianNational.Name, _AustralianNational);
			_RefEllipsoids.Add(_Bessel1841.Name, _Bessel1841);
			_RefEllipsoids.Add(_Bessel1841Nambia.Name, _Bessel1841Nambia);
			_RefEllipsoids.Add(_Clarke1866.Name, _Clarke1866);
			_RefEllipsoids.Add(_Clarke1880.Name, _Clarke1880);
			_RefEllipsoids.Add(_Everest.Name, _Everest);
			_RefEllipsoids.Add(_Fischer1960Mercury.Name, _Fischer1960Mercury);
			_RefEllipsoids.Add(_Fischer1968.Name, _Fischer1968);
			_RefEllipsoids.Add(_Grs1967.Name, _Grs1967);
			_RefEllipsoids.Add(_Grs1980.Name, _Grs1980);
			_RefEllipsoids.Add(_Helmert1906.Name, _Helmert1906);
			_RefEllipsoids.Add(_Hough.Name, _Hough);
			_RefEllipsoids.Add(_International.Name, _International);
			_RefEllipsoids.Add(_Krassovsky.Name, _Krassovsky);
			_RefEllipsoids.Add(_ModifiedAiry.Name, _ModifiedAiry);
			_RefEllipsoids.Add(_ModifiedEverest.Name, _ModifiedEverest);
			_RefEllipsoids.Add(_ModifiedFischer1960.Name, _ModifiedFischer1960);
			_RefEllipsoids.Add(_SouthAmerican1969.Name, _SouthAmerican1969);
			_RefEllipsoids.Add(_Wgs60.Name, _Wgs60);
			_RefEllipsoids.Add(_Wgs66.Name, _Wgs66);
			_RefEllipsoids.Add(_Wgs72.Name, _Wgs72);
			_RefEllipsoids.Add(_Wgs84.Name, _Wgs84);

            // Set last, after the catalogue is complete.
            _Default = _Wgs84;
        }

        /// <summary>
        /// The setter accepts any instance, including one built with the public constructor that is
        /// not in the catalogue.
        /// </summary>
        public static RefEllipsoid Default
        {
            get
            {
                return _Default;
            }
            set
            {
                _Default = value;
            }
        }

        /// <summary>
        /// Each catalogue getter returns the shared instance rather than a copy, but the instance's
        /// setters are private, so callers cannot alter its values.
        /// </summary>
        public static RefEllipsoid Airy
        {
            get
            {
                return _Airy;
            }
        }

        public static RefEllipsoid AustralianNational
        {
            get
            {
                return _AustralianNational;
            }
        }
        public static RefEllipsoid Bessel1841
        {
            get
            {
                return _Bessel1841;
            }
        }

        public static RefEllipsoid Bessel1841Nambia
        {
            get
            {
                return _Bessel1841Nambia;
            }
        }

        public static RefEllipsoid Clarke1866
        {
            get
            {
                return _Clarke1866;
            }
        }


        public static RefEllipsoid Clarke1880
        {
            get
            {
                return _Clarke1880;
            }
        }

        public static RefEllipsoid Everest
        {
            get
            {
                return _Everest;
            }
        }

        public static RefEllipsoid Fischer1960Mercury
        {
            get
            {
                return _Fischer1960Mercury;
            }
        }


        public static RefEllipsoid Fischer1968
        {
            get
            {
                return _Fischer1968;
            }
        }


        public static RefEllipsoid Grs1967
        {
            get
            {
                return _Grs1967;
            }
        }


        public static RefEllipsoid Grs1980
        {
            get
			{
                return _Grs1980;
            }
        }


        public static RefEllipsoid Helmert1906
        {
            get
            {
                return _Helmert1906;
            }
        }

        public static RefEllipsoid Hough
        {
            get
            {
                return _Hough;
            }
        }

        public static RefEllipsoid International
        {
            get
            {
                return _International;
            }
        }

        public static RefEllipsoid Krassovsky
        {
            get
            {
                return _Krassovsky;
            }
        }

        public static RefEllipsoid ModifiedAiry
        {
            get
            {
                return _ModifiedAiry;
            }
        }

        public static RefEllipsoid ModifiedEverest
        {
            get
            {
                return _ModifiedEverest;
            }
        }

        public static RefEllipsoid ModifiedFischer1960
        {
            get
            {
                return _ModifiedFischer1960;
            }
        }

        public static RefEllipsoid SouthAmerican1969
        {
            get
            {
                return _SouthAmerican1969;
            }
        }

        public static RefEllipsoid Wgs60
        {
            get
            {
                return _Wgs60;
            }
        }

        public static RefEllipsoid Wgs66
        {
            get
            {
                return _Wgs66;
            }
        }

        public static RefEllipsoid Wgs72
        {
            get
            {
                return _Wgs72;
            }
        }

        public static RefEllipsoid Wgs84
        {
            get
            {
                return _Wgs84;
            }
        }

        /// <summary>
        /// Looks an ellipsoid up by its exact registered name. For example, "WGS-84" returns the
        /// Wgs84 instance, while "WGS 84" or "wgs-84" throws ArgumentException. A null name makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public static RefEllipsoid FromName(string name)
        {
            if(!_RefEllipsoids.ContainsKey(name))
            {
                throw new ArgumentException("No ellipsoid name.");
            }
            return _RefEllipsoids[name];
        }

		#endregion static

		/// <summary>
		/// Stores the values without validation. Instances created here are not added to the
		/// lookup, so FromName cannot find them.
		/// </summary>
		public RefEllipsoid(string name, double radius, double ecc)
		{
			Name = name;
			EquatorialRadius = radius;
			EccentricitySquared = ecc;
		}

		public string Name { get; private set; }

		public double EquatorialRadius { get; private set; }

		/// <summary>
		/// Eccentricity squared, not eccentricity; the UTM conversion uses it directly as e.
		/// </summary>
		public double EccentricitySquared { get; private set; }
	}
}
