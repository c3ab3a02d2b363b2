using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo.Actions;
using Grasshopper.Plugin;
using Grasshopper.Rhinoceros;
using IOComponents.Properties;
using Rhino;
using Rhino.Geometry;
using Rhino.UI.Controls;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace IOComponents.Contextual
{
  /// <summary>
  /// Attributes are a vital part of Grasshopper components and parameters.
  /// The attributes of a reference object control the appearance and behaviour of the object on the Grasshopper canvas.
  /// Custom component attributes are the easiest, but also the most intuitive.
  /// </summary>
  public sealed class ContextualParameterAttributes<T> : GH_Attributes<ContextualParameter<T>>
    where T : class, IGH_Goo
  {
    #region Constructor
    public ContextualParameterAttributes(ContextualParameter<T> owner)
        : base(owner)
    {
    }
    #endregion

    #region Properties
    public override bool HasInputGrip => true;
    public override bool HasOutputGrip => true;
    public override bool AllowMessageBalloon => false;
    #endregion

    #region Internal
    private RectangleF _nameBounds;
    private RectangleF _iconBounds;
    #endregion

    #region Layout
    /// <summary>
    /// Compute the boundaries box of this component.
    /// </summary>
    protected override void Layout()
    {
      PointF pivot = Pivot;
      // Snapping the pivot to whole pixels keeps the shape and text from blurring between pixels.
      pivot = GH_Convert.ToPoint(pivot);
      Pivot = pivot;

      var nl = GH_FontServer.StringWidth(Owner.NickName, GH_FontServer.StandardAdjusted) + 10;
      // The name area is the text width plus 10 padding, never narrower than 75.
      nl = Math.Max(nl, 75);

      // The 24x24 icon sits left of the pivot and the name area starts at it, so the union spans
      // from pivot.X - 24.
      _iconBounds = new RectangleF(pivot.X - 24, pivot.Y, 24, 24);
      _nameBounds = new RectangleF(pivot.X, pivot.Y, nl, 24);

      // Now compute the overall bounding box.
      RectangleF rec = RectangleF.Union(_nameBounds, _iconBounds);
      rec.Inflate(1, 1);
      // The extra 12 on the right leaves room for the hooked right end drawn by ToHookShape.
      rec.Width += 12;

      Bounds = rec;

      // The offset is applied after Bounds is set so it only nudges where the icon is drawn, not
      // the size of the object.
      _iconBounds.Offset(1.5f, 0.5f);
    }

    /// <summary>
    /// Determines whether this instance contains the specified point.
    /// </summary>
    public override bool IsPickRegion(PointF point)
    {
      if (!Bounds.Contains(point))
        return false;

      // A point inside the rectangle but outside the rounded and hooked corners does not count as
      // a hit.
      using (GraphicsPath path = ToHookShape(Bounds, 3))
      {
        return path.IsVisible(point);
      }
    }

    /// <summary>
    /// Determines whether the area of this object intersects the box.
    /// </summary>
    public override bool IsPickRegion(RectangleF box, GH_PickBox method)
    {
      switch (method)
      {
        case GH_PickBox.Window:
          // Window selection needs the whole rectangle inside the box, with no shape test.
          return box.Contains(Bounds);

        case GH_PickBox.Crossing:
          if (box.Contains(Bounds))
            return true;
          if (!box.IntersectsWith(Bounds))
            return false;

          // Crossing selection needs the actual shape to overlap the box, since the box may only
          // touch a cut-away corner of Bounds.
          using (GraphicsPath path = ToHookShape(Bounds, 3))
          {
            return SolvePathBoxPick(path, box);
          }
      }

      return false;
    }

    /// <summary>
    /// The path needs solving in case the hook breaks the boundary.
    /// Container components usually have holes in the corners where this
    /// happens.
    /// </summary>
    private static bool SolvePathBoxPick(GraphicsPath path, RectangleF box)
    {
      if (path == null)
        return false;

      using (Region reg = new Region(path))
      {
        reg.Intersect(box);

        // Region.IsEmpty needs a Graphics; one from a small bitmap is made once and reused for
        // every later pick test.
        if (m_graphics == null)
        {
          m_graphics = Graphics.FromImage(new Bitmap(5, 5, System.Drawing.Imaging.PixelFormat.Format24bppRgb));
        }

        return !reg.IsEmpty(m_graphics);
      }
    }

    private static Graphics m_graphics;
    #endregion

    #region Rendering
    /// <summary>
    /// Max radius of the hook
    /// </summary>
    const float widget_radius = 3F;

    /// <summary>
    /// Render radius for the gradient overlay
    /// </summary>
    const float light_radius = 2F;

    // Function to generated a hook shaped rectangle, with round corners on the left and slightly different corners on the right.
    // Right and left corners are composed by two arcs of radius each.
    // Top and bottom corners are radious*(1-sin(45º)) away from the rectangle.
    private static GraphicsPath ToHookShape(RectangleF rec, float radius)
    {
      // Trigonometric shorthands
      float h = rec.Height * 0.5f;
      float d = radius;
      // These factors are sqrt(2)-1, 1-sin(45°) and sin(45°); with radius 3 they give about 1.24,
      // 0.88 and 2.12.
      float r1 = radius * 0.41421f;
      float r2 = radius * 0.29289f;
      float r3 = radius * 0.70711f;

      // Key X coordinates
      float rx0 = rec.X;
      float rx1 = rx0 + d;
      // The right side points at half the height from the right edge; with height 26 the tip area
      // starts 13 units in.
      float rx2 = rec.Right - h - r1;
      float rx3 = rec.Right - h + r2;
      float rx4 = rec.Right - r3;

      // Key Y coordinates
      float ry0 = rec.Y;
      float ry1 = ry0 + r2;
      float ry2 = ry0 + d;
      float ry3 = ry0 + h - r3;
      float ry4 = ry0 + h + r3;
      float ry5 = rec.Bottom - d;
      float ry6 = rec.Bottom - r2;
      float ry7 = rec.Bottom;

      // Corners
      GraphicsPath path = new GraphicsPath();
      GH_GraphicsUtil.AppendArc(new PointF(rx0, ry2), new PointF(rx1, ry0), new SizeF(+0.0F, -1.0F), path);
      GH_GraphicsUtil.AppendArc(new PointF(rx2, ry0), new PointF(rx3, ry1), new SizeF(+1.0F, +0.0F), path);

      // The right tip is one arc across the middle, from h - r3 to h + r3 below the top edge.
      GH_GraphicsUtil.AppendArc(new PointF(rx4, ry3), new PointF(rx4, ry4), new SizeF(+1.0F, +1.0F), path);

      GH_GraphicsUtil.AppendArc(new PointF(rx3, ry6), new PointF(rx2, ry7), new SizeF(-1.0F, +1.0F), path);
      GH_GraphicsUtil.AppendArc(new PointF(rx1, ry7), new PointF(rx0, ry5), new SizeF(-1.0F, +0.0F), path);

      // Arcs are appended clockwise from the top-left, and closing joins the last point back to
      // the first.
      path.CloseFigure();
      return path;
    }

    public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      if (e.Button == MouseButtons.Left)
      {
        // A left double-click opens the prompt editor and consumes the event; other buttons keep
        // the base behaviour.
        Owner.EditPromptDialog();
        return GH_ObjectResponse.Handled;
      }

      return base.RespondToMouseDoubleClick(sender, e);
    }

    /// <summary>
    /// Render the component capsule.
    /// </summary>
    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      switch (channel)
      {
        case GH_CanvasChannel.Wires:
          RenderIncomingWires(canvas.Painter, Owner.Sources, Owner.WireDisplay);
          break;

        case GH_CanvasChannel.Objects:
          RectangleF rec0 = Bounds;
          // Drawing is skipped when the bounds, widened by 5, are off screen.
          if (canvas.Viewport.IsVisible(ref rec0, 5))
          {
            GH_CapsuleRenderEngine.RenderInputGrip(graphics, canvas.Viewport.Zoom, InputGrip, true);
            GH_CapsuleRenderEngine.RenderOutputGrip(graphics, canvas.Viewport.Zoom, OutputGrip, true);

            GH_PaletteStyle style = Selected ? GH_Skin.palette_normal_selected : GH_Skin.palette_normal_standard;
            // A hidden point, line or geometry input changes the palette, but a locked owner is
            // checked afterwards and always wins.
            if (Owner is GetPointParameter hiddenPoint)
            {
              if (hiddenPoint.Hidden && Selected)
              {
                style = GH_Skin.palette_hidden_selected;
              }
              else if (hiddenPoint.Hidden && !Selected)
              {
                style = GH_Skin.palette_hidden_standard;
              }
            }
            if (Owner is GetLineParameter hiddenLine)
            {
              if (hiddenLine.Hidden && Selected)
              {
                style = GH_Skin.palette_hidden_selected;
              }
              else if (hiddenLine.Hidden && !Selected)
              {
                style = GH_Skin.palette_hidden_standard;
              }
            }
            if (Owner is GetGeometryParameter hidden)
            {
              if (hidden.Hidden && Selected)
              {
                style = GH_Skin.palette_hidden_selected;
              }
              else if (hidden.Hidden && !Selected)
              {
                style = GH_Skin.palette_hidden_standard;
              }
            }
            if (Owner.Locked && !Selected)
            {
              style = GH_Skin.palette_locked_standard;
            }
            else if (Owner.Locked && Selected)
            {
              style = GH_Skin.palette_locked_selected;
            }

            using (GraphicsPath path = ToHookShape(rec0, widget_radius))
            {
              using (Brush brush = style.CreateBrush(rec0, canvas.Viewport.Zoom))
              {
                using (Pen edge = new Pen(style.Edge))
                {
                  graphics.FillPath(brush, path);
                  graphics.DrawPath(edge, path);
                }
              }
            }

            // Gradient overlay
            int max_v = Convert.ToInt32(0.75f * GH_Canvas.ZoomFadeMedium);
            if (max_v > 0)
            {
              // The highlight is shrunk inside the outline and uses the smaller radius so it sits
              // within the filled shape.
              rec0.Inflate(-1, -1);
              rec0.Width -= 0.5f;

              Color top = Color.FromArgb(max_v, Color.White);
              Color bot = Color.FromArgb(0, Color.White);

              using (GraphicsPath lightPath = ToHookShape(rec0, light_radius))
              {
                using (LinearGradientBrush overlayBrush = new LinearGradientBrush(rec0, top, bot, LinearGradientMode.Vertical))
                {
                  // Flip tiling keeps the gradient from repeating a hard edge where the pen
                  // reaches the rectangle border.
                  overlayBrush.WrapMode = WrapMode.TileFlipXY;
                  using (Pen overlayPen = new Pen(overlayBrush))
                  {
                    graphics.DrawPath(overlayPen, lightPath);
                  }
                }
              }
            }

            // Render nickname
            max_v = GH_Canvas.ZoomFadeLow;
            // The icon is drawn inside this check, so a blank nickname or a zoom past the low fade
            // hides both text and icon.
            if (max_v > 0 && !string.IsNullOrWhiteSpace(Owner.NickName))
            {
              PointF pivot = new PointF(_nameBounds.X + _nameBounds.Width * 0.5f, _nameBounds.Y + _nameBounds.Height * 0.5f);

              GH_GraphicsUtil.RenderCenteredText(graphics, Owner.NickName, GH_FontServer.StandardAdjusted, style.Text, pivot);
              GH_GraphicsUtil.RenderIcon(graphics, _iconBounds, Owner.Icon_24x24);
            }
          }
          break;

        // Render anything else.
        default:
          base.Render(canvas, graphics, channel);
          break;
      }
    }

    /// <summary>
    /// This override sets up the tooltip that is displayed when the user hovers with his pointer over the name of the object.
    /// </summary>
    public override void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e)
    {
      // The nickname is shown in brackets only when it differs from the name, with case counted.
      if (!Owner.Name.Equals(Owner.NickName, StringComparison.Ordinal))
      {
        e.Title = Owner.Name + " (" + Owner.NickName + ")";
      }
      else
      {
        e.Title = Owner.Name;
      }
      e.Icon = Owner.Icon_24x24;
      e.Text = Owner.Description;

      var max = "unlimited";
      // An AtMost of int.MaxValue means no upper limit and is shown as "unlimited".
      if (Owner.AtMost < int.MaxValue)
      {
        max = $"{Owner.AtMost}";
      }
      e.Description = 
        $"At least: {Owner.AtLeast}{Environment.NewLine}" +
        $"At most: {max}{Environment.NewLine}" +
        $"Prompt: {Owner.ImpliedPrompt}";
    }
    #endregion
  }
}
