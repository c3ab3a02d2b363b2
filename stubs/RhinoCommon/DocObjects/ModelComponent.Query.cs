// Stand-in for the CAD host's SDK: the name a deleted table entry had.
namespace Rhino.DocObjects
{
    public abstract partial class ModelComponent
    {
        /// <summary>The name of a deleted component; null while it is live.</summary>
        public string DeletedName => IsDeleted ? Name : null;
    }
}
