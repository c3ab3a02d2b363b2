// Stand-in for the node editor's model content: ModelManifest, scopes in which model queries stay in step with the document.
using System;

namespace Grasshopper.Rhinoceros
{
    /// <summary>Scopes around reading the document; the stand-in document changes only between solutions, so a scope only counts its depth.</summary>
    public static partial class ModelManifest
    {
        [ThreadStatic] static int depth;

        /// <summary>A scope for reading the document; expireOnModelEvent tells whether model events should expire the caller.</summary>
        public static IDisposable SynchronizedScope(bool expireOnModelEvent) => new Scope();

        sealed partial class Scope : IDisposable
        {
            bool disposed;
            public Scope() { depth++; }
            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                depth--;
            }
        }
    }
}
