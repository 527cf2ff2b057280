// Stand-in for AgGateway ADAPT (the application data model and its ISO 11783-10 plug-in), not served:
// the model members ImportFileActivity reads, and a plug-in that finds no task data in a folder. Reading
// ISO-XML task sets (prescription grids and their binary files) would outgrow the one caller, which
// does nothing with what it reads.
using System.Collections.Generic;
using AgGateway.ADAPT.ApplicationDataModel.ADM;
using AgGateway.ADAPT.ApplicationDataModel.Common;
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
		public List<Prescriptions.Prescription> Prescriptions { get; set; } = new List<Prescriptions.Prescription>();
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
	public class NumericRepresentation
	{
		public string Description { get; set; }
	}

	public class NumericValue
	{
		public double Value { get; set; }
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
	public class Prescription
	{
		public List<RxProductLookup> RxProductLookups { get; set; } = new List<RxProductLookup>();
	}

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
		/// <summary>The data models of the task sets in a folder: none are read here.</summary>
		public IList<ApplicationDataModel.ADM.ApplicationDataModel> Import(string dataPath) => new List<ApplicationDataModel.ADM.ApplicationDataModel>();
	}
}
