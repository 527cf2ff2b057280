/*
 * Request body models for creating a support ticket. Property names are lower case to match the
 * JSON field names as serialized. Nested objects start non-null, so callers can fill their fields
 * directly. Payload holds a single text field.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Aid.AgriBusNavi
{
	public class ZendeskTicket
	{
		public Ticket ticket { get; set; } = new Ticket();
	}

	public class Ticket
	{
		public string subject { get; set; }
		public Requester requester { get; set; } = new Requester();
		public List<CustomField> custom_fields { get; set; } = new List<CustomField>();
		public Comment comment { get; set; } = new Comment();
	}

	public class Requester
	{
		public string name { get; set; }
		public string email { get; set; }
	}

	public class CustomField
	{
		public long id { get; set; }
		public string value { get; set; }
	}

	public class Comment
	{
		public string body { get; set; }
	}

	public class Payload
	{
		public string text { get; set; }
	}
}
