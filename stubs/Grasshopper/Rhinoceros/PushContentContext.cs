// Stand-in for the node editor's model content: what pushing content into a document takes and reports.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros
{
    /// <summary>Model content as the content cache takes it: its id in text form.</summary>
    public partial interface IGH_ModelContent
    {
        string ContentId { get; }
    }

    /// <summary>What a push may do: only read the document, add and update content, or anything.</summary>
    public enum PushContentPermissions { AllowReadOnly, AllowBakeOnly, AllowEverything }

    /// <summary>A note a push leaves, from a plain remark up to an error.</summary>
    public partial class PushContentMessage
    {
        public enum MessageSeverity { Regular, Suggestion, Warning, Error }

        public PushContentMessage(MessageSeverity severity, string message) { Severity = severity; Message = message; }

        public MessageSeverity Severity { get; }
        public string Message { get; }
        public override string ToString() => $"{Severity}: {Message}";
    }

    /// <summary>A piece of content in a document: the document and the content's id there.</summary>
    public readonly partial struct ModelContentId : IEquatable<ModelContentId>
    {
        public ModelContentId(RhinoDoc document, Guid contentId) { Document = document; ContentId = contentId; }

        public RhinoDoc Document { get; }
        public Guid ContentId { get; }

        public bool Equals(ModelContentId other) => Document == other.Document && ContentId == other.ContentId;
        public override bool Equals(object obj) => obj is ModelContentId other && Equals(other);
        public override int GetHashCode() => ContentId.GetHashCode();
        public override string ToString() => ContentId.ToString("B");
    }

    /// <summary>
    /// Where and how content is pushed: the target document, the permissions, the tracking to give
    /// the pushed content, the group its objects join (the pushing component is not kept), the attributes an object starts from (its id
    /// picks the object to update), and the content already pushed in this solution.
    /// </summary>
    public partial class PushContentContext
    {
        readonly List<PushContentMessage> messages = new List<PushContentMessage>();

        PushContentContext(PushContentPermissions permissions) { Permissions = permissions; }

        public static explicit operator PushContentContext(PushContentPermissions permissions) => new PushContentContext(permissions);

        public PushContentPermissions Permissions { get; }
        public IDictionary<(string, IGH_ModelContent), string> ObjectMap { get; private set; }
        public ModelContentEnabler.TrackInfo TrackInfo { get; private set; } = ModelContentEnabler.TrackInfo.Empty;
        public string GroupName { get; private set; }
        public RhinoDoc Target { get; private set; }
        public ObjectAttributes Attributes { get; private set; }
        public IEnumerable<PushContentMessage> Messages => messages;

        public static IDictionary<(string, IGH_ModelContent), string> CreateObjectMap() => new Dictionary<(string, IGH_ModelContent), string>();

        /// <summary>Attributes for an object to push; a non-empty id names the document object to update.</summary>
        public static ObjectAttributes CreateObjectAttributes(Guid objectId) => new ObjectAttributes { ObjectId = objectId };

        public PushContentContext Content(IDictionary<(string, IGH_ModelContent), string> objectMap, IGH_DocumentObject component,
            ModelContentEnabler.TrackInfo trackInfo, string groupName, RhinoDoc target, ObjectAttributes attributes)
        {
            ObjectMap = objectMap;
            TrackInfo = trackInfo ?? ModelContentEnabler.TrackInfo.Empty;
            GroupName = groupName;
            Target = target;
            Attributes = attributes;
            return this;
        }

        public void AddMessage(PushContentMessage.MessageSeverity severity, string message) => messages.Add(new PushContentMessage(severity, message));
    }
}
