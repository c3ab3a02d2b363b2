/*
 * Builds a ModelView from an optional incoming view, or a 36 by 24 perspective default scaled to
 * the document units, then overrides its projection, camera plane, target distance and frustum
 * extents with whichever inputs are given. SolveInstance reads inputs by walking the inputs array
 * with a shared index, so the order of reads must match the array order, and the same holds for
 * the outputs array. Every edit goes through one ViewportInfo, and the near distance is raised to
 * the perspective minimum, or to 1e-9 for parallel views. Each output is read back from that info
 * after the edits, so the outputs show the values the viewport ended up with.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Commands;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Grasshopper.Rhinoceros.Model;

namespace IOComponents.Rhinoceros.Viewports
{
  public class Component_ModelView : ZuiComponent
  {
    // ZUI:

    public override GH_Exposure Exposure => GH_Exposure.primary;

    public override Guid ComponentGuid => new Guid("{17f44ecd-76b0-4074-87f0-d96aa62a13ac}");

    protected override Bitmap Icon => BitmapExtension.LoadSVG("ViewportFrameAttributes");

    // ZUI:

    #region NODE
    public Component_ModelView()
    : base
      (
        "Model View",
        "View",
        "Model View",
        ModuleOptions.ComponentsCategory,
        ModuleOptions.ViewportsSubcategory
      )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelView
        {
          Name = "View",
          NickName = "V",
          Description = "The model view",
          Optional = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_String
        {
          Name = "Title",
          NickName = "T",
          Description = "The title of the named view",
          Optional = true,
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Boolean
        {
          Name = "Perspective",
          NickName = "P",
          Description = "Determines whether the viewing projection is perspective (true) or parallel (false).",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (new Param_Plane
        {
          Name = "Location",
          NickName = "L",
          Description = "The camera location",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Number
        {
          Name = "Target",
          NickName = "T",
          Description = "The target distance from the camera location",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Interval
        {
          Name = "X Extents",
          NickName = "X",
          Description = "Viewport frame width",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Interval
        {
          Name = "Y Extents",
          NickName = "Y",
          Description = "Viewport frame height",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Interval
        {
          Name = "Z Extents",
          NickName = "Z",
          Description = "Viewport frame depth.",
          Optional = true
        },
        ParamRelevance.Secondary
      )
    };

    /// <summary>
    /// Mirrors the inputs one to one in type and order, with Location hidden by default.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelView
        {
          Name = "View",
          NickName = "V",
          Description = "The model view",
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_String
        {
          Name = "Title",
          NickName = "T",
          Description = "The title of the named view",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Boolean
        {
          Name = "Perspective",
          NickName = "P",
          Description = "Determines whether the viewing projection is perspective (true) or parallel (false).",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Plane
        {
          Name = "Location",
          NickName = "L",
          Description = "The camera location",
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Number
        {
          Name = "Target",
          NickName = "T",
          Description = "The target distance from the camera location",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Interval
        {
          Name = "X Extents",
          NickName = "X",
          Description = "Viewport frame width",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Interval
        {
          Name = "Y Extents",
          NickName = "Y",
          Description = "Viewport frame height",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Interval
        {
          Name = "Z Extents",
          NickName = "Z",
          Description = "Viewport frame depth.",
        },
        ParamRelevance.Secondary
      )
    };
    #endregion

    #region HELPERS
    /// <summary>
    /// Used when no View arrives. The frustum is given in millimetres and scaled to the document's
    /// model units; in a metre model the scale is 0.001, giving left/right ±0.018, bottom/top
    /// ±0.012, near 0.05 and far 5. Without an active document the scale stays 1.
    /// </summary>
    static private ViewportInfo DefaultViewportInfo()
    {
      var scale = 1.0;
      var doc = Instances.ActiveRhinoDoc;
      if (doc != null)
        scale = RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem);
      var info = new ViewportInfo
      {
        IsPerspectiveProjection = true
      };

      info.SetFrustum
      (
        -18.0 * scale,
        18.0 * scale,
        -12.0 * scale,
        12.0 * scale,
        50.0 * scale,
        5000.0 * scale
      );

      return info;
    }

    #endregion

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var i = 0;
      // 01. Get the input:
      if (!TryGetData(DA, inputs[i++].Param.Name, out ModelView view)) return;
      TryGetData(DA, inputs[i++].Param.Name, out string title);
      TryGetData(DA, inputs[i++].Param.Name, out bool? perspective);
      TryGetData(DA, inputs[i++].Param.Name, out Plane? plane);
      TryGetData(DA, inputs[i++].Param.Name, out double? target);
      TryGetData(DA, inputs[i++].Param.Name, out Interval? xExtents);
      TryGetData(DA, inputs[i++].Param.Name, out Interval? yExtents);
      TryGetData(DA, inputs[i++].Param.Name, out Interval? zExtents);

      // Falls back to the default when no view was given or when the view converts to null.
      var info = view?.ToViewportInfo() ?? DefaultViewportInfo();

      // 02. Modifications:
      target = target ?? info.TargetDistance(true);
      // The target defaults to the view's current target distance and is then clamped to a tiny
      // positive value, so the direction and projection math below never receives zero or a
      // negative distance; an input of -5 becomes about 2.2e-16.
      target = Math.Max(target.Value, 2.220446049250313e-16);

      // a) Projection:
      if (perspective != null && info.IsPerspectiveProjection != perspective.Value)
      {
        // The projection is switched only when the requested kind differs from the current one, so
        // passing the current value leaves the frustum untouched. Switching to perspective uses
        // the target distance, a symmetric frustum and a lens length of 50.
        if (perspective.Value)
          info.ChangeToPerspectiveProjection(target.Value, true, 50);
        else
          info.ChangeToParallelProjection(true);
      }

      // b) Location:
      if (plane != null)
      {
        // The camera looks down the plane's negative Z axis with the plane's Y axis as up; a world
        // XY plane at the origin with target 10 gives the direction (0,0,-10).
        var dir = plane.Value.ZAxis * -target.Value;
        var up = plane.Value.YAxis;

        info.SetCameraLocation(plane.Value.Origin);
        info.SetCameraDirection(dir);
        info.SetCameraUp(up);
        // The direction's length equals the target, so it is unitized before placing the target
        // point; without this the point would sit target squared away, 100 instead of 10 in the
        // example, rather than at (0,0,-10).
        dir.Unitize();
        info.TargetPoint = info.CameraLocation + dir * target.Value;
      }


      // c) Extents:
      xExtents = xExtents ?? new Interval(info.FrustumLeft, info.FrustumRight);
      // Missing extents default to the current frustum, so a single given interval changes only
      // that axis.
      yExtents = yExtents ?? new Interval(info.FrustumBottom, info.FrustumTop);
      zExtents = zExtents ?? new Interval(info.FrustumNear, info.FrustumFar);

      // SetFrustum returns false when the extents are rejected; only on success is the screen port
      // resized, keeping its width and deriving height from the frustum aspect, e.g. width 600
      // with aspect 2 gives height 300.
      if (info.SetFrustum
      (
        xExtents.Value.Min,
        xExtents.Value.Max,
        yExtents.Value.Min,
        yExtents.Value.Max,
        Math.Max(zExtents.Value.Min, info.IsPerspectiveProjection ? info.PerspectiveMinNearDist : 1e-9),
        zExtents.Value.Max
      ))
        info.ScreenPort = new System.Drawing.Rectangle(0, 0, info.ScreenPort.Width, (int)Math.Round(info.ScreenPort.Width / info.FrustumAspect));

      // Without a Title input the incoming view's title is kept; with neither, the title is null.
      var result = new ModelView(info, title ?? view?.Title);

      // 03. Output:
      i = 0;
      // Each output is passed as a delegate that reads result or info in their final, edited
      // state.
      TrySetData(DA, outputs[i++].Param.Name, () => result);
      TrySetData(DA, outputs[i++].Param.Name, () => result.Title);
      TrySetData(DA, outputs[i++].Param.Name, () => info.IsPerspectiveProjection);
      // Built from CameraLocation, CameraX and CameraY rather than from the input plane, so it
      // reflects the camera after every edit, including a projection change made without a
      // Location input.
      TrySetData(DA, outputs[i++].Param.Name, () => new Plane(info.CameraLocation, info.CameraX, info.CameraY));
      TrySetData(DA, outputs[i++].Param.Name, () => info.TargetDistance(true));
      TrySetData(DA, outputs[i++].Param.Name, () => new Interval(info.FrustumLeft, info.FrustumRight));
      TrySetData(DA, outputs[i++].Param.Name, () => new Interval(info.FrustumTop, info.FrustumBottom));
      TrySetData(DA, outputs[i++].Param.Name, () => new Interval(info.FrustumNear, info.FrustumFar));
    }
  }
}
