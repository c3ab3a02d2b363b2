// Stand-in for the CAD host's SDK: the document's group table; members are the objects listing the group's index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public partial class GroupTable : CommonComponentTable<Group>
    {
        internal GroupTable(RhinoDoc document) : base(document) { }

        public int Add(string groupName) => Add(groupName, Enumerable.Empty<Guid>());

        // An unnamed group gets the next free "Group NN" name; -1 for a name already used.
        public int Add(string groupName, IEnumerable<Guid> objectIds)
        {
            if (groupName is null)
                for (int n = Count; groupName is null || Find(groupName) >= 0; n++)
                    groupName = $"Group{n:D2}";
            if (!ModelComponent.IsValidComponentName(groupName) || Find(groupName) >= 0)
                return -1;
            var index = AddItem(new Group { Name = groupName });
            RhinoDoc.RaiseGroupTableEvent(new GroupTableEventArgs(Document, GroupTableEventType.Added, index, null, Items[index]));
            AddToGroup(index, objectIds);
            return index;
        }

        public bool AddToGroup(int groupIndex, Guid objectId) => AddToGroup(groupIndex, new[] { objectId });

        public bool AddToGroup(int groupIndex, IEnumerable<Guid> objectIds)
        {
            if (Live(groupIndex) is null)
                return false;
            foreach (var obj in objectIds.Select(Document.Objects.FindId).Where(x => x != null))
            {
                var attributes = obj.Attributes.Duplicate();
                attributes.AddToGroup(groupIndex);
                Document.Objects.ModifyAttributes(obj, attributes, true);
            }
            return true;
        }

        public int Find(string groupName) => Named(groupName)?.Index ?? -1;
    }
}
