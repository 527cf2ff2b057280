// Stand-in for AgGateway ADAPT (the application data model and its ISO 11783-10 plugin), not served:
// only the members the file import calls. Reading an ISO task data set into the data model is a
// converter that would outgrow its one caller, so the plugin here reads none: Import finds no data
// model in the folder.
using System.Collections.Generic;
using AgGateway.ADAPT.ApplicationDataModel.Common;
using AgGateway.ADAPT.ApplicationDataModel.Prescriptions;
using AgGateway.ADAPT.ApplicationDataModel.Representations;
using AgGateway.ADAPT.ApplicationDataModel.Shapes;

namespace AgGateway.ADAPT.ApplicationDataModel.ADM
{
	public class ApplicationDataModel
	{
		public Catalog Catalog { get; set; } = new Catalog();
	}

	public class Catalog
	{
		public List<Prescription> Prescriptions { get; set; } = new List<Prescription>();
	}
}

namespace AgGateway.ADAPT.ApplicationDataModel.Common
{
	public class CompoundIdentifier
	{
		public int ReferenceId { get; set; }
	}
}

namespace AgGateway.ADAPT.ApplicationDataModel.Representations
{
	public class NumericValue
	{
		public double Value { get; set; }
	}

	public class NumericRepresentation
	{
		public string Description { get; set; }
	}

	public class NumericRepresentationValue
	{
		public NumericValue Value { get; set; }
	}
}

namespace AgGateway.ADAPT.ApplicationDataModel.Shapes
{
	public class Point
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double? Z { get; set; }
	}

	public class BoundingBox
	{
		public NumericRepresentationValue MinX { get; set; }
		public NumericRepresentationValue MinY { get; set; }
		public NumericRepresentationValue MaxX { get; set; }
		public NumericRepresentationValue MaxY { get; set; }
	}
}

namespace AgGateway.ADAPT.ApplicationDataModel.Prescriptions
{
	public class RxProductLookup
	{
		public CompoundIdentifier Id { get; set; } = new CompoundIdentifier();
		public NumericRepresentation Representation { get; set; }
	}

	public class RxRate
	{
		public int RxProductLookupId { get; set; }
	}

	public class RxCellLookup
	{
		public List<RxRate> RxRate { get; set; } = new List<RxRate>();
	}

	public class Prescription
	{
		public List<RxProductLookup> RxProductLookups { get; set; } = new List<RxProductLookup>();
	}

	public class RasterGridPrescription : Prescription
	{
		public List<RxCellLookup> Rates { get; set; } = new List<RxCellLookup>();
		public Point Origin { get; set; }
		public NumericRepresentationValue CellWidth { get; set; }
		public NumericRepresentationValue CellHeight { get; set; }
		public BoundingBox BoundingBox { get; set; }
	}
}

namespace AgGateway.ADAPT.ISOv4Plugin
{
	public class Plugin
	{
		/// <summary>Reads no task data set: no data model is found in the folder.</summary>
		public IList<AgGateway.ADAPT.ApplicationDataModel.ADM.ApplicationDataModel> Import(string dataPath)
		{
			return new List<AgGateway.ADAPT.ApplicationDataModel.ADM.ApplicationDataModel>();
		}
	}
}
