// Part of the backend server stand-in (see StubServer.cs): the records of seed.json.
using System.Text.Json.Serialization;

// The fields are filled by the JSON deserializer.
#pragma warning disable CS0649

namespace Rendator.Stubs
{
	/// <summary>
	/// The records of seed.json, kept in memory and changed in place by the routes. Names follow
	/// the seed's camelCase keys (matched case-insensitively); derived values (statuses, counts,
	/// colours) are not stored here but computed by Store.
	/// </summary>
	class Seed
	{
		public DateTime AsOf;
		public List<Client> Clients = new();
		public List<Group> Groups = new();
		public List<User> Users = new();
		public List<Provider> ServiceProviders = new();
		public List<Place> Places = new();
		public List<Asset> Assets = new();
		public List<Fault> Faults = new();
		public List<WarrantyItem> Warranties = new();
		public List<Operation> Operations = new();
		public List<Case> Cases = new();
		public List<Note> Notes = new();
		public List<Message> Messages = new();
		public DataLists DataLists = new();
	}

	class Client { public string Id, Secret; }

	class Group { public int Id; public string CompanyName; }

	class User
	{
		public int Id, GroupId;
		public string Username, Password;
		public Profile Profile = new();
	}

	class Profile
	{
		public string FirstName, LastName, JobTitle, CompanyName, Phone, Email;
		public bool EmailAllowed, SmsAllowed;
	}

	class Point { public double Lat, Lon; }

	class Address { public string Street, Street2, City, Region, PostalCode; public Point Location; }

	class Hours { public string Day, Open, Close; }

	class Provider
	{
		public string Id, CompanyName, Phone, Fax, Timezone;
		public int? GroupId;
		public Address Address = new();
		public List<Hours> OperatingHours = new();
		/// <summary>Search-filter category (as in dataLists.searchFilters) to the options offered.</summary>
		public Dictionary<string, List<string>> Attributes = new();
		public List<int> ContactIds = new();
	}

	class Place { public string Name; public double Lat, Lon; }

	class Odometer { public long Reading; public string Unit; public DateTime ReadAt; }

	class Campaign { public string Name; }

	class Asset
	{
		public int Id, Year;
		public string UnitNumber, VinNumber, Make, Model, Engine, QrCodeUrl;
		public Odometer Odometer = new();
		public double EngineHours;
		public Point Location;
		public List<Campaign> Campaigns = new();
	}

	class Severity { public int Level; public string Color; }

	class Snapshot { public string Category; public List<SnapshotItem> Items = new(); }

	class SnapshotItem { public string Description, Value; }

	class Fault
	{
		public string Id, CaseId, ComponentId, FailureMode, Status, EcuId, Location, FaultCode;
		public string RepairInstructionsUrl, AdditionalInfoUrl;
		public int AssetId, Count;
		public DateTime ReportedAt;
		public Severity Severity = new();
		public List<string> RelatedFaultIds = new();
		public List<Snapshot> Snapshots = new();
		public long? Odometer;

		public bool IsActive => string.Equals(Status, "Active", StringComparison.OrdinalIgnoreCase);
	}

	class WarrantyItem
	{
		public int AssetId;
		public string OemId, Type, Description, Source;
		public DateTime StartDate, EndDate;
	}

	class Interval { public int Months; public long Miles; public double EngineHours; }

	class Service { public DateTime Date; public long Reading; public double EngineHours; }

	class Operation
	{
		public int Id, AssetId;
		public string Description;
		public Interval Interval = new();
		public Service LastService = new();
	}

	class Complaint { public string Component, Description; }

	class Party { public int UserId, GroupId; }

	class Case
	{
		public string Id, ServiceProviderId, State, Description, RepairStatus, RequestStatus, ReasonForDeclined, ReasonForRepair;
		public string EstimateTotal, InvoiceTotal, RoNumber, PoNumber, InvoiceId, ApprovalStatus, ApprovalComment, RoUrl, InvoiceUrl;
		public int AssetId, Version;
		public Complaint Complaint;
		public DateTime OpenedAt;
		public DateTime? ClosedAt, InvoiceDate, Etr, FollowUpTime;
		public List<Party> Recipients = new();
		public Party DefaultRecipient;

		public bool IsOpen => State != "closed";
		public bool IsRequest => !string.IsNullOrEmpty(RequestStatus);
	}

	class Note
	{
		public int Id;
		public string CaseId, Message;
		public Party Sender;
		public List<Party> Recipients = new();
		public DateTime SentAt;
		public List<int> ReadBy = new();
	}

	class Message
	{
		public string Id, Type, Title, Priority, CaseId, NavigateTo;
		[JsonPropertyName("message")] public string Text;
		public int? AssetId;
		public DateTime SentAt;
		public List<int> ReadBy = new(), DeletedBy = new();
	}

	class CodeText { public string Code, Description; }

	class SearchFilterDef { public string Category; public List<string> Options = new(); }

	class DataLists
	{
		public List<SearchFilterDef> SearchFilters = new();
		public List<CodeText> ReasonsForRepair = new(), Complaints = new();
		public string OemCallCenter;
	}
}
