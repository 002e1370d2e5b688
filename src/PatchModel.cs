using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Rendator
{
  /// <summary>
  /// The estimate, patch model definition.
  /// </summary>
  public class PatchModel : BaseEntity
  {

    public PatchModel()
    {
    }

    /// <summary>
    /// Gets or sets the version number.
    /// Case (Estimate) versioning.
    /// </summary>
    /// <value>The version number.</value>
    public int VersionNumber { get; set; }

    /// <summary>
    /// Gets or sets the approval status.
    /// </summary>
    /// <value>The approval status.</value>
    public string ApprovalStatus { get; set; }

    /// <summary>
    /// Gets or sets the comments.
    /// </summary>
    /// <value>The comments.</value>
    public string Comments { get; set; }

    /// <summary>
    /// Gets or sets the PO number.
    /// </summary>
    /// <value>The PO number.</value>
    public string POnumber { get; set; }

    /// <summary>
    /// Gets or sets the unit number.
    /// </summary>
    /// <value>The unit number.</value>
    public string unitNumber { get; set; }

    /// <summary>
    /// Fills this instance from the Json representation.
    /// </summary>
    public override void Set(string root)
    {
      // root must be a JSON object; JObject.Parse throws a JsonReaderException on malformed text
      // or a non-object root.
      var json = JObject.Parse(root);
      // Only these three fields are read, so VersionNumber and unitNumber keep whatever values
      // they held. Comments comes from the estimateComments key.
      ApprovalStatus = ParseUtils.StringValue(json, "approvalStatus");
      Comments = ParseUtils.StringValue(json, "estimateComments");
      POnumber = ParseUtils.StringValue(json, "poNumber");
    }

    /// <summary>
    /// Export this instance.
    /// </summary>
        public override string Get()
    {
      return string.Empty;
    }


  }
}
