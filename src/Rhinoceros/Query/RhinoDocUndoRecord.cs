using System;
using Rhino;

namespace IOComponents.Rhinoceros.Query
{
  /// <summary>
  /// One undo record of a document for the length of a using scope.
  /// </summary>
  internal sealed class RhinoDocUndoRecord : IDisposable
  {
    readonly RhinoDoc document;
    readonly uint serialNumber;

    public RhinoDocUndoRecord(RhinoDoc document, string description)
    {
      this.document = document;
      serialNumber = document.BeginUndoRecord(description);
    }

    public void Dispose() => document.EndUndoRecord(serialNumber);
  }
}
